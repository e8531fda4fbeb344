/*
 * Gives scripts three names, get, getText and translate, for one lookup through
 * JintCache.Translate; with no cache the key comes back unchanged.
 */
namespace ECMCommander.Scripting.JavaClient
{
    public class TranslationAdapter
    {
        private readonly JintCache m_cache;

        public TranslationAdapter(JintCache cache)
        {
            m_cache = cache;
        }

        public string get(string key) { return translate(key); }

        public string getText(string key) { return translate(key); }

        public string translate(string key)
        {
            return m_cache == null ? key : m_cache.Translate(key);
        }
    }
}
