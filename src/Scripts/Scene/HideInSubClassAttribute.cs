/*
 * A marker attribute with no members, allowed only on fields.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class HideInSubClassAttribute : Attribute
{
}
