/*
 * Draws a non-negative integer as a row of Image objects, one sprite per digit. Setting
 * numberValue or calling UpdateValue runs three steps in order. First the number is split into a
 * list of sprite indices, with index 10 as a group separator when useDot is on. Next one Image per
 * index is found or created under the digit container, then given its sprite, size and color,
 * while extra Images are hidden. Last the Images are laid out side by side according to the
 * alignment. Setters for sprites, spacing and width mode re-run only the later steps and reuse the
 * stored indices.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace TorraRia.UI
{
    public class Number : MonoBehaviour
    {
        [SerializeField] private float _digitSpace;
        public List<Sprite> sprites
        {
            get { return _sprites; }
            set
            {
                // Only a different list instance triggers a refresh; editing the current list in
                // place does not.
                if (_sprites != value)
                {
                    _sprites = value;
                    UpdateDigitImages();
                    UpdateDigitImagePos();
                }
            }
        }
        public float digitSpace
        {
            get { return _digitSpace; }
            set
            {
                // Only positions are recomputed, so the digit images must already exist for the
                // stored digits.
                if (_digitSpace != value)
                {
                    _digitSpace = value;
                    UpdateDigitImagePos();
                }
            }
        }
        [SerializeField]
        private bool _useDot;
        public bool useDot
        {
            get { return _useDot; }
            set
            {
                if (_useDot != value)
                {
                    _useDot = value;
                    UpdateValue();
                }
            }
        }
        [SerializeField]
        private bool _separateWidth;

        public bool separateWidth
        {
            get { return _separateWidth; }
            set
            {
                if (_separateWidth != value)
                {
                    _separateWidth = value;
                    UpdateDigitImages();
                    UpdateDigitImagePos();
                }
            }
        }

        [Header("Resource Setup")]
        [SerializeField]
        private List<Sprite> _sprites = new List<Sprite>();

        [Header("Optional")]
        [SerializeField]
        private Image digitPrefab;
        [SerializeField]
        private RectTransform _digitContainer;
        private RectTransform digitContainer
        {
            get
            {
                // When no container is assigned, a child object is created on first use, with zero
                // local position and rotation and unit scale.
                if (_digitContainer == null)
                {
                    GameObject c = new GameObject("DigitContainer");
                    c.transform.parent = transform;
                    _digitContainer = c.AddComponent<RectTransform>();
                    _digitContainer.localPosition = Vector3.zero;
                    _digitContainer.localRotation = Quaternion.identity;
                    _digitContainer.localScale = Vector3.one;
                }
                return _digitContainer;
            }
        }

        [Header("Font config")]
        public NumberAlignment aligment = NumberAlignment.LEFT;
        [SerializeField]
        private Color color = Color.white;

        [Header("Debug")]
        [SerializeField]
        private int _number;
        public int numberValue
        {
            get { return _number; }
            set
            {
                if (_number != value)
                {
                    // A negative value stores 0; the equality check runs on the raw value, so
                    // passing -5 while holding 0 still refreshes.
                    _number = Mathf.Max(value, 0);
                    UpdateValue();
                }
            }
        }
        private List<int> digits = new List<int>();
        private List<Image> digitImages = new List<Image>();

        public void SetAllNumberColor(Color pColor)
        {
            // The color is stored as well, because UpdateDigitImages applies it to every digit
            // image, including ones added later.
            color = pColor;
            foreach (Image t in digitImages)
            {
                t.color = pColor;
            }
        }

        public void UpdateValue()
        {
            UpdateDigits();
            UpdateDigitImages();
            UpdateDigitImagePos();
        }

        private void UpdateDigits()
        {
            // Digits are inserted at the front, so the list reads most significant first.
            digits.Clear();
            int iDigit = 0;
            int number = _number;
            // The lowest digit is added before the loop, so 0 still yields one digit, [0].
            int digit = number % 10;
            digits.Insert(0, digit);
            number /= 10;
            iDigit++;
            while (number > 0)
            {
                // Example with useDot: 1234567 becomes [1,10,2,3,4,10,5,6,7]; a separator comes
                // before every fourth, seventh and later digit counted from the right.
                if (useDot && iDigit % 3 == 0)
                {
                    digits.Insert(0, 10);
                }
                digit = number % 10;
                digits.Insert(0, digit);
                number /= 10;
                iDigit++;
            }
        }

        private void UpdateDigitImages()
        {
            // Images are gathered from the container first, so that existing children are reused
            // instead of duplicated.
            CheckDigitImage();

            for (int i = 0; i < digits.Count; i++)
            {
                if (digitImages.Count < i + 1)
                {
                    AddDigitImage();
                }
                // If no sprite exists for an index, for example separator index 10 with only ten
                // sprites, the image keeps its old sprite, size and active state and only gets the
                // color.
                if (digits[i] < sprites.Count)
                {
                    digitImages[i].sprite = sprites[digits[i]];
                    if (separateWidth)
                    {
                        Vector2 size = digitRectTransform.sizeDelta;
                        // Width follows the sprite's aspect at the configured height, e.g. a 30x60
                        // sprite at height 80 becomes 40 wide.
                        size.x = (digitImages[i].sprite.rect.width / digitImages[i].sprite.rect.height) * size.y;
                        digitImages[i].rectTransform.sizeDelta = size;
                        digitImages[i].preserveAspect = false;
                    }
                    else
                    {                        
                        digitImages[i].rectTransform.sizeDelta = digitRectTransform.sizeDelta;
                        digitImages[i].preserveAspect = true;
                    }
                    digitImages[i].gameObject.SetActive(true);
                    digitImages[i].rectTransform.localRotation = Quaternion.Euler(digitRectTransform.localRot);
                    digitImages[i].rectTransform.localScale = digitRectTransform.localScale;
                }
                digitImages[i].color = color;
            }

            // Images past the current digit count are hidden, not destroyed, so longer numbers
            // later can reuse them.
            for (int i = digits.Count; i < digitImages.Count; i++)
            {
                digitImages[i].gameObject.SetActive(false);
            }
        }

        private void CheckDigitImage()
        {
            for (int i = digitImages.Count - 1; i >= 0; i--)
            {
                // Unity objects that have been destroyed compare equal to null, so such entries
                // are dropped here.
                if (digitImages[i] == null) digitImages.RemoveAt(i);
            }
            // With no argument this collects only active Image children, so hidden digits that are
            // not already listed are not adopted.
            Image[] images = digitContainer.GetComponentsInChildren<Image>();
            foreach (Image digit in images)
            {
                if (!digitImages.Contains(digit)) digitImages.Add(digit);
            }
        }

        /// <summary>
        /// Template applied to every digit image: local rotation as Euler angles in degrees, local
        /// scale, and size, 45 by 80 by default.
        /// </summary>
        [System.Serializable]
        public class NumberRectTransofrm
        {
            public Vector3 localRot = Vector3.zero;
            public Vector3 localScale = Vector3.one;
            public Vector2 sizeDelta = new Vector2(45, 80);
        }

        private void UpdateDigitImagePos()
        {
            // Total width is the sum of the image widths plus one gap between each pair of
            // neighbours.
            float width = (digits.Count - 1) * digitSpace;
            for (int i = 0; i < digits.Count; i++)
            {
                width += digitImages[i].rectTransform.sizeDelta.x;
            }

            float startX = 0;
            // LEFT keeps 0, so the row starts at the container origin; CENTER and RIGHT shift it
            // left by half or all of its width.
            switch (aligment)
            {
                case NumberAlignment.CENTER:
                    startX = -width * 0.5f;
                    break;
                case NumberAlignment.RIGHT:
                    startX = -width;
                    break;
            }

            for (int i = 0; i < digits.Count; i++)
            {
                float digitWidth = digitImages[i].rectTransform.sizeDelta.x;
                // Each image is positioned by its centre, e.g. three 40-wide digits, gap 5,
                // CENTER: width 130, centres at -45, 0 and 45.
                digitImages[i].transform.localPosition = new Vector3(startX + digitWidth * 0.5f, 0f, 0f);
                startX += digitWidth + digitSpace;
            }
        }

        public enum NumberAlignment
        {
            CENTER,
            LEFT,
            RIGHT
        }

        private void AddDigitImage()
        {
            Image newDigit;
            // Without a prefab, a bare object with a RectTransform and an Image is built and named
            // after its index.
            if (digitPrefab != null)
            {
                newDigit = Instantiate(digitPrefab);
            }
            else
            {
                GameObject d = new GameObject("digit_" + digitImages.Count);
                d.AddComponent<RectTransform>();
                newDigit = d.AddComponent<Image>();
            }
            newDigit.transform.SetParent(digitContainer);
            newDigit.transform.localRotation = Quaternion.Euler(digitRectTransform.localRot);
            newDigit.transform.localScale = digitRectTransform.localScale;
            newDigit.rectTransform.sizeDelta = digitRectTransform.sizeDelta;
            digitImages.Add(newDigit);
        }

        [SerializeField]
        private NumberRectTransofrm digitRectTransform;

        /// <summary>
        /// Takes the size from the prefab, or else from the first sprite's pixel rect; existing
        /// images change only on the next UpdateDigitImages.
        /// </summary>
        public void UpdateDigitSize()
        {
            if (digitPrefab != null)
            {
                digitRectTransform.sizeDelta = digitPrefab.rectTransform.sizeDelta;
            }
            else if (_sprites != null && _sprites.Count > 0)
            {
                digitRectTransform.sizeDelta = _sprites[0].rect.size;

            }
        }
    }
}
