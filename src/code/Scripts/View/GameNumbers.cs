/*
 * SetValue clamps the value and returns early if it and the sprite match what is already shown;
 * otherwise it builds the sprite list, most significant digit first, or uses the one given sprite.
 * Show then places pooled copies of numberImg side by side. It makes new copies only when the list
 * outgrows the pool, and hides the extras. ClearCache destroys the copies and resets the cached
 * value and sprite, so the next SetValue rebuilds them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A whole number shown as digit sprites, one copy of numberImg per digit, centred on this object.
public class GameNumbers : MonoBehaviour
{
    public Image numberImg;
    public List<Sprite> numberSprites = new List<Sprite>();
    public float width;

    private readonly List<Image> _images = new List<Image>();
    private int _value = -1;
    private Sprite _sprite;

    public RectTransform rect => transform as RectTransform;

    private void Awake()
    {
        // The template is hidden only when it is this object's child, so it never shows beside its
        // own copies.
        if (numberImg && numberImg.transform.parent == transform)
        {
            numberImg.gameObject.SetActive(false);
        }
    }

    public void SetValue(int value)
    {
        SetValue(value, null);
    }

    // with a sprite: the number is shown as that one sprite instead of its digits
    public void SetValue(int value, Sprite sprite)
    {
        if (value < 0)
        {
            value = 0;
        }
        if (_images.Count > 0 && _value == value && _sprite == sprite)
        {
            return;
        }
        _value = value;
        _sprite = sprite;

        var sprites = new List<Sprite>();
        if (sprite != null)
        {
            sprites.Add(sprite);
        }
        else
        {
            // A do-while, so 0 still gives one digit; 305 yields 5, 0, 3, which is reversed to 3,
            // 0, 5.
            do
            {
                sprites.Add(GetDigitSprite(value % 10));
                value /= 10;
            }
            while (value > 0);
            sprites.Reverse();
        }
        Show(sprites);
    }

    public void ClearCache()
    {
        for (int i = 0; i < _images.Count; i++)
        {
            if (_images[i])
            {
                Destroy(_images[i].gameObject);
            }
        }
        _images.Clear();
        _value = -1;
        _sprite = null;
    }

    private void Show(List<Sprite> sprites)
    {
        var digitWidth = width > 0 ? width : numberImg.rectTransform.sizeDelta.x;
        // Half the row's width, used to centre it: with 3 digits 20 wide, left is 30 and the
        // digits sit at x -20, 0 and 20.
        var left = digitWidth * sprites.Count * 0.5f;

        for (int i = 0; i < sprites.Count; i++)
        {
            if (_images.Count <= i)
            {
                _images.Add(Instantiate(numberImg, transform));
            }
            var image = _images[i];
            image.sprite = sprites[i];
            image.transform.localPosition = new Vector3(i * digitWidth - left + digitWidth * 0.5f, 0, 0);
            image.gameObject.SetActive(true);
        }

        for (int i = sprites.Count; i < _images.Count; i++)
        {
            _images[i].gameObject.SetActive(false);
        }
    }

    private Sprite GetDigitSprite(int digit)
    {
        // A digit with no sprite in the list gives a null sprite.
        return numberSprites != null && digit < numberSprites.Count ? numberSprites[digit] : null;
    }
}
