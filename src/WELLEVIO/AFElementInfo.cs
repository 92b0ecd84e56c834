/*
 * A plain tree node holding an element's name, its attribute pairs and its child nodes; both lists
 * start empty so callers can add to them directly.
 */
using System.Collections.Generic;

namespace WELLEVIO
{
    public class AFElementInfo
    {
        public string Name { get; set; }
        public List<AFAttributeInfo> Attributes { get; set; }
        public List<AFElementInfo> Children { get; set; }

        public AFElementInfo()
        {
            Attributes = new List<AFAttributeInfo>();
            Children = new List<AFElementInfo>();
        }
    }
}
