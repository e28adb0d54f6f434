// Stand-in for the Web Interface SDK over stubs/farm.json: the Java-style base types it uses.
using System.Collections;
using System.Collections.Generic;

namespace java.lang
{
    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }
    }
}

namespace java.util
{
    /// <summary>A set of objects kept in insertion order; members are compared with Equals.</summary>
    public class Set : IEnumerable
    {
        private readonly List<object> items = new List<object>();

        public bool add(object item)
        {
            if (contains(item))
            {
                return false;
            }
            items.Add(item);
            return true;
        }

        public void clear()
        {
            items.Clear();
        }

        public int size()
        {
            return items.Count;
        }

        public bool contains(object item)
        {
            return items.Contains(item);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
