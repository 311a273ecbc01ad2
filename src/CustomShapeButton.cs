/*
 * Makes a UI Image receive clicks only where its sprite is not fully transparent. Unity's
 * raycaster asks IsRaycastLocationValid about each hit on the rectangle. The method maps the point
 * to a texel of the sprite, honouring sliced borders, and reports whether that texel has any
 * alpha.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class CustomShapeButton : MonoBehaviour, ICanvasRaycastFilter
{
    private Image _image;
    private Sprite _sprite;

    private void Start()
    {
        _image = GetComponent<Image>();
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        _sprite = _image.sprite;
        var rectTransform = (RectTransform)transform;
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, sp, eventCamera, out localPoint);
        // Despite its name, this is the point measured from the rectangle's bottom-left corner:
        // with pivot 0.5 and width 200, local x -100 becomes 0.
        var pivot = new Vector2(localPoint.x + rectTransform.pivot.x * rectTransform.rect.width, localPoint.y + rectTransform.pivot.y * rectTransform.rect.height);

        var spriteRect = _sprite.textureRect;
        var localRect = rectTransform.rect;
        int u, v;

        switch (_image.type)
        {
            default:
                // Scales the position proportionally into the sprite's texture rect: with width
                // 200 and sprite width 100, x 50 gives spriteRect.x + 25.
                u = Mathf.FloorToInt(spriteRect.x + spriteRect.width * pivot.x / localRect.width);
                v = Mathf.FloorToInt(spriteRect.y + spriteRect.height * pivot.y / localRect.height);
                break;

            // Borders keep their pixel size, so points inside a border map one to one from the
            // near edge and only the middle is stretched. With borders 10, width 200, sprite width
            // 40 and x 105, u is spriteRect.x + 10 + 95/180*20, floored.
            case Image.Type.Sliced:
                var border = _sprite.border;
                if (pivot.x < border.x)
                {
                    u = Mathf.FloorToInt(spriteRect.x + pivot.x);
                }
                else if (pivot.x > localRect.width - border.z)
                {

                    u = Mathf.FloorToInt(spriteRect.x + spriteRect.width - (localRect.width - pivot.x));
                }
                else
                {
                    u = Mathf.FloorToInt(spriteRect.x + border.x + ((pivot.x - border.x) / (localRect.width - border.x - border.z) * (spriteRect.width - border.x - border.z)));
                }

                if (pivot.y < border.y)
                {
                    v = Mathf.FloorToInt(spriteRect.y + pivot.y);
                }
                else if (pivot.y > localRect.height - border.w)
                {
                    v = Mathf.FloorToInt(spriteRect.y + spriteRect.height - (localRect.height - pivot.y));
                }
                else
                {
                    v = Mathf.FloorToInt(spriteRect.y + border.y + ((pivot.y - border.y) / (localRect.height - border.y - border.w) * (spriteRect.height - border.y - border.w)));
                }
                break;
        }

        try
        {
            return _sprite.texture.GetPixel(u, v).a > 0;
        }
        catch (UnityException e)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            Destroy(this);
            return false;
        }
    }
}
