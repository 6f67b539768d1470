using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

// Extensions for asp:CheckBoxList to get selected values.
public static class Extensions
{
	static public IEnumerable<ListItem> GetSelectedItems(this ListItemCollection items)
	{
		// Selection is evaluated lazily on each enumeration; OfType casts the non-generic
		// collection.
		return items.OfType<ListItem>().Where(item => item.Selected);
	}
}
