/*
 * Abstract clipboard contract: Copy accepts only value types, CopyCloneable accepts ICloneable
 * values, and StoreCopy accepts any value.
 */
namespace CardCreator.Services
{
    public abstract class Clipboard
    {
        public abstract void Copy<T>(T element) where T : struct;
        public abstract void CopyCloneable<T>(T element) where T : System.ICloneable;
        public abstract void StoreCopy<T>(T copy);
        public abstract T Paste<T>();
        public abstract bool Contains<T>();
        public abstract void Clear();
        public abstract bool Clear<T>();
    }
}
