/// <summary>
/// Which side of the object sits on the screen point: OrthoAlignment moves the object by this
/// value times its half width (Left puts the left edge on the point).
/// </summary>
public enum hAligment
{
    Right = -1,
    Middle = 0,
    Left = 1
}
