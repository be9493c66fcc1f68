/*
 * A cursor over one string that hands it out in pieces: a number of characters, or the text up to
 * the next separator.
 */
namespace De.Torderel.DALTEVO.Framework.Utils
{
    public class Chunking
    {
        private readonly string _data;
        private int _pos;

        public Chunking(string data, int startIndex)
        {
            _data = data ?? "";
            _pos = startIndex;
        }

        /// <summary>
        /// Characters not handed out yet.
        /// </summary>
        public int Remaining => _data.Length - _pos;

        /// <summary>
        /// The next count characters (fewer at the end); Get(0) returns "" and does not move.
        /// </summary>
        public string Get(int count)
        {
            if (count > Remaining)
                count = Remaining;
            string chunk = _data.Substring(_pos, count);
            _pos += count;
            return chunk;
        }

        /// <summary>
        /// The text up to the next separator, which is passed over; the rest of the text if there is none.
        /// </summary>
        public string Get(char separator)
        {
            int end = _data.IndexOf(separator, _pos);
            if (end < 0)
                return Get(Remaining);
            string chunk = _data.Substring(_pos, end - _pos);
            _pos = end + 1;
            return chunk;
        }
    }
}
