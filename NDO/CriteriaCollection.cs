/*
 * Collection of ICriteria objects, kept in CollectionBase's inner list.
 */
using System.Collections;
namespace NDO
{
    public class CriteriaCollection : CollectionBase
    {
        public void Add(ICriteria criteria)
        {
            this.InnerList.Add(criteria);
        }
    }
}
