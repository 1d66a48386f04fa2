/// <summary>
/// Names a horizontal facing with exactly two values, Right and Left.
/// </summary>
public enum EntityHeading
{
    Right,
    Left,
}
