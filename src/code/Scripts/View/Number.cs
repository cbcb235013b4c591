/*
 * Shows one decimal digit by activating the object and enabling only the child image whose list
 * index equals the number, so a value outside the list's range hides every image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace View
{
    public class Number : MonoBehaviour
    {
        public List<Image> numbers = new List<Image>();

        public void Show(int number)
        {
            gameObject.SetActive(true);
            for (int i = 0; i < numbers.Count; i++)
            {
                numbers[i].gameObject.SetActive(i == number);
            }
        }
    }
}
