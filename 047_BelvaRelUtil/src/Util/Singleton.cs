/*
 * Gives one lazily built T per closed generic type, created thread-safely on the first GetInstance
 * read.
 */
namespace BelvaRel.Util
{
    public class Singleton<T> where T : new()
    {
        private static readonly System.Lazy<T> lazy = new System.Lazy<T>(() => new T());
        public static T GetInstance
        {
            get { return lazy.Value; }
        }
    }
}
