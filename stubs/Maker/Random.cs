// Replacement for the maker's SkyVu library: SkyVu.Random, random strings from a given alphabet.
namespace SkyVu
{
    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>A string of the given length whose characters are drawn at random from the alphabet.</summary>
        public static string RandomString(int length, string alphabet)
        {
            var chars = new char[length];
            lock (_random)
            {
                for (int i = 0; i < length; i++)
                    chars[i] = alphabet[_random.Next(alphabet.Length)];
            }
            return new string(chars);
        }
    }
}
