// Stand-in for NVelocity (not served by any package registry): the values a template sees.
namespace NVelocity
{
    using System.Collections;

    public class VelocityContext
    {
        private Hashtable values = new Hashtable();

        public object Put(string key, object value)
        {
            object old = values[key];
            values[key] = value;
            return old;
        }

        public object Remove(object key)
        {
            object old = values[key];
            values.Remove(key);
            return old;
        }

        public object Get(string key)
        {
            return values[key];
        }

        public bool ContainsKey(object key)
        {
            return values.ContainsKey(key);
        }
    }
}
