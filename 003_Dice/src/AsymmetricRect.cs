/// <summary>
/// Stores a rectangle as the distances from a pivot to each of its four edges. The pivot's x and y
/// are the left and bottom distances, and the right and top distances are what remains of the width
/// and height. For example, pivot (2,3) with width 10 and height 8 gives left 2, right 8, bottom 3
/// and top 5. `&lt;` holds only when every distance is strictly smaller than the other rectangle's,
/// `&lt;=` allows ties, and `&gt;` and `&gt;=` swap their operands. So two rectangles can be
/// neither smaller nor larger than each other.
/// </summary>
public struct AsymmetricRect
{
    private float left, right, top, bottom;

    public AsymmetricRect(UnityEngine.Vector2 pivotPosition, float width, float hight)
    {
        left = pivotPosition.x;
        bottom = pivotPosition.y;
        right = width - left;
        top = hight - bottom;
    }

    static public bool operator<(AsymmetricRect smallRect, AsymmetricRect bigRect)
    {
        if (smallRect.left < bigRect.left &&
            smallRect.right < bigRect.right &&
            smallRect.top < bigRect.top &&
            smallRect.bottom < bigRect.bottom)
        {
            return true;
        }
        return false;
    }

    static public bool operator>(AsymmetricRect bigRect, AsymmetricRect smallRect)
    {
        return smallRect < bigRect;
    }

    static public bool operator<=(AsymmetricRect smallRect, AsymmetricRect bigRect)
    {
        if (smallRect.left <= bigRect.left &&
            smallRect.right <= bigRect.right &&
            smallRect.top <= bigRect.top &&
            smallRect.bottom <= bigRect.bottom)
        {
            return true;
        }
        return false;
    }

    static public bool operator>=(AsymmetricRect bigRect, AsymmetricRect smallRect)
    {
        return smallRect <= bigRect;
    }
}
