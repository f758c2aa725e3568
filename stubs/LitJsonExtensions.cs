// Stand-in: two JsonData members that the game's scripts call and that the LitJson package lacks.
namespace LitJson
{
    public static class JsonDataExtensions
    {
        // The object has that key.
        public static bool Contains(this JsonData jd, string key)
        {
            return jd.IsObject && jd.ContainsKey(key);
        }

        // The number's value as int.
        public static int ToInt32(this JsonData jd)
        {
            if (jd.IsLong) return (int)(long)jd;
            if (jd.IsDouble) return (int)(double)jd;
            return (int)jd;
        }
    }
}
