/// <summary>
/// Which side of the object sits on the screen point: OrthoAlignment moves the object by this
/// value times its half height (Top puts the top edge on the point).
/// </summary>
public enum vAligment
{
    Top = -1,
    Middle = 0,
    Bottom = 1
}
