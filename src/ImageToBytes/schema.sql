CREATE TABLE IF NOT EXISTS "BankRate" ("Id" serial PRIMARY KEY, "BankName" text, "BuyRate" numeric, "SelRate" numeric, "Date" timestamp DEFAULT now());
CREATE TABLE IF NOT EXISTS "RublRate" ("Id" serial PRIMARY KEY, "BankName" text, "BuyRate" numeric, "SellRate" numeric, "Date" timestamp DEFAULT now());
CREATE TABLE IF NOT EXISTS "CbuRate" ("Id" serial PRIMARY KEY, "Code" text, "Rate" numeric, "Date" timestamp DEFAULT now());
CREATE TABLE IF NOT EXISTS "BirjaRate" ("Id" serial PRIMARY KEY, "Code" text, "Rate" numeric, "Date" timestamp DEFAULT now());
CREATE TABLE IF NOT EXISTS "MarketRate" ("Id" serial PRIMARY KEY, "Code" text, "BuyRate" numeric, "SellRate" numeric, "Date" timestamp DEFAULT now());
CREATE TABLE IF NOT EXISTS "RegionRate" ("Id" serial PRIMARY KEY, "RegionName" text, "BuyRate" numeric, "SellRate" numeric, "Date" timestamp DEFAULT now());
CREATE TABLE IF NOT EXISTS "KriptoCurrency" ("Id" serial PRIMARY KEY, "Code" text, "Price" numeric, "Date" timestamp DEFAULT now());
CREATE TABLE IF NOT EXISTS "ImageToBytes" ("Name" text PRIMARY KEY, "MaxId" int);
CREATE TABLE IF NOT EXISTS "CheckSending" ("Currency" text, "Date" date, "GetLastImageGenerate" int, PRIMARY KEY ("Currency", "Date"));
