/*
 * Extension that lower-cases a string and parses it as a DateTime, returning DateTime.MinValue
 * rather than throwing when parsing fails.
 */
namespace ImageToBytes.Function
{
    public static class DateSettings
    {
        public static DateTime ToDateTime(this string suz)
        {
            suz = suz.ToLower();

            DateTime dateTime;
            if (DateTime.TryParse(suz, out dateTime))
            {
                return dateTime;
            }
            else
            {
                return DateTime.MinValue;
            }

        }


    }
}
