/*
 * Holds a paged table result (draw counter, filtered and total row counts, rows of string cells),
 * optionally with an error, and serializes it to JSON.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

[Serializable()]
public class DataTableResultSet {
    public int draw;
    public int recordsFiltered;
    public int recordsTotal;
    public List<List<string>> data = new List<List<string>>();

    /// <summary>
    /// Json.NET serializes the runtime type's public fields, so a DataTableResultError also emits
    /// its error field.
    /// </summary>
    public string ToJSON() {
        return JsonConvert.SerializeObject(this);
    }
}

[Serializable()]
public class DataTableResultError : DataTableResultSet {
    public string error;
}
