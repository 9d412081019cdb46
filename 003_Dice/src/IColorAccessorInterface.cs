/// <summary>
/// A component that colours its graphics from the ColorDatabase and can be told to recolour.
/// </summary>
public interface IColorAccessorInterface
{
    void ForceUpdateColor();
    void ResetGraphicColor();
}
