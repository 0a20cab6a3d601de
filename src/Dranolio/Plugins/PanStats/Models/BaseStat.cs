/*
 * Abstract typed stat: subclasses hold a value, reject mismatched generic types through
 * ValidateType, and call this Set to flag real changes.
 */
namespace Dranolio.Plugins.PanStats.Models
{
    public abstract class BaseStat
    {
        public bool IsDirty;

        public abstract T Get<T>();

        public abstract System.Type GetStatType();

        protected BaseStat()
        {
        }

        public virtual bool Set<T>(T value)
        {
            IsDirty = true;
            return true;
        }

        protected virtual void ValidateType(System.Type type)
        {
            // Requires an exact match, so asking for int on a float stat throws.
            if (type != GetStatType())
                throw new System.InvalidCastException();
        }
    }
}
