/*
 * Collection of Join objects, kept in CollectionBase's inner list.
 */
using System.Collections;
namespace NDO
{
    public class JoinCollection : CollectionBase
    {
        public void Add(Join join)
        {
            this.InnerList.Add(join);
        }
    }
}
