/*
 * Base for list item views; Index reads and writes the object's order among its siblings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemRenderer: MonoBehaviour
{
    public virtual int Index
    {
        get
        {
            return transform.GetSiblingIndex();
        }
        set
        {
            transform.SetSiblingIndex(value);
        }
    }
}
