using System;

// An age, as returned by framework_library.utils.FormatAge. It lives here, not with the other o*
// classes in framework_business, because framework_library cannot reference framework_business.
// Global namespace, like the other o* classes (surface.Save.ascx.cs uses it as plain oAge).

/// <summary>An age in whole years.</summary>
[Serializable]
public class oAge
{
    public int years { get; set; }
}
