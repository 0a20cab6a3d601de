// Stand-in for LeanTween (Dented Pixel): ease curves and loop kinds.
public enum LeanTweenType
{
    notUsed,
    linear,
    easeOutExpo,
    easeInOutCirc,
    easeInBack,
    easeOutBack,
    once,
    clamp,
    pingPong
}
