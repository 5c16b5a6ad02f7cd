/*
 * TextBuilder.Get forwards to the given TextBase's abstract Get, so each subclass decides the text
 * for a tag.
 */
namespace ZalvoLio.Mobile.Model.Domain {
    public abstract class TextBase {
        public abstract string Get(object tag);
    }

    /// <summary>
    /// TextBuilder
    /// </summary>
    public static class TextBuilder {
        public static string Get(TextBase sql,object tag) {
            return sql.Get(tag);
        }
    }
}
