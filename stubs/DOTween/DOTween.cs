// Stand-in for DOTween (Demigiant): src only imports DG.Tweening and uses nothing from it; the empty DOTween class
// exists because a namespace with no type is not emitted, and the import would not compile.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
