/*
 * Draws a non-negative integer as a row of Number digits centred on this transform. Digits created
 * earlier are reused, and new ones are cloned from the prefab only when the value has more digits
 * than any value before it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace View
{
    public class Numbers : MonoBehaviour
    {
        public Number number;
        public float width;

        private readonly List<Number> _numbers = new List<Number>();
        /// <summary>
        /// Starting at -1 makes the first Show of any non-negative value draw; a repeat of the same
        /// value returns early.
        /// </summary>
        private int _value = -1;

        public void Show(int value)
        {
            if (_value == value)
            {
                return;
            }
            _value = value;
            var list = new List<int>();
            // Digits are collected least significant first and then reversed, so 305 gives 5, 0, 3
            // and then 3, 0, 5.
            while (value >= 10)
            {
                list.Add(value % 10);
                value /= 10;
            }
            list.Add(value);
            list.Reverse();

            // Half the row's width, so the digits centre on 0: with width 20 and three digits,
            // left is 30 and the centres fall at -20, 0 and 20.
            var left = width * list.Count * 0.5f;

            for (int i = 0; i < list.Count; i++)
            {
                var posX = i * width - left + width * 0.5f;
                if (_numbers.Count > i)
                {
                    _numbers[i].Show(list[i]);
                    _numbers[i].transform.localPosition = new Vector3(posX, 0, 0);
                }
                else
                {
                    var newNumber = Instantiate(number, transform);
                    newNumber.transform.localPosition = new Vector3(posX, 0, 0);
                    newNumber.Show(list[i]);
                    _numbers.Add(newNumber);
                }
            }

            // Digits left over from a longer earlier value are hidden, not destroyed.
            for (int i = list.Count; i < _numbers.Count; i++)
            {
                _numbers[i].gameObject.SetActive(false);
            }
        }

    }
}
