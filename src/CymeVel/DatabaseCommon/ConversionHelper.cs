namespace CymeVel.DatabaseCommon
{
    /// <summary>
    /// Conversions between flags and their stored 0/1 form.
    /// </summary>
    public static class ConversionHelper
    {
        public static bool LongToBool(long value)
        {
            return value != 0;
        }

        public static long BoolToLong(bool value)
        {
            return value ? 1 : 0;
        }
    }
}
