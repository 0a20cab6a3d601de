namespace Dranolio.Plugins.PanPubSub
{
    /// <summary>
    /// The shop controllers import this namespace but use nothing from it; C# needs one type in it
    /// for the import to compile.
    /// </summary>
    public static class PanPubSub
    {
    }
}
