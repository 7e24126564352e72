/*
 * Builds template link text for a delete action on a controller, passing the ID of $en or, in the
 * second overload, of the named variable.
 */
namespace NDO.Tools
{
    public class RailHelper : Helper
    {
        public RailHelper()
        { }

        public string LinkToDelete(string controller)
        {
            return string.Format("$htmlHelper.LinkTo(\"Delete\",\"{0}\",\"delete\",$en.ID)", controller);
        }
        public string LinkToDelete(string controller,string entity)
        {
            return string.Format("$htmlHelper.LinkTo(\"Delete\",\"{0}\",\"delete\",${1}.ID)", controller,entity);
        }
    }
}
