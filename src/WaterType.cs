/*
 * Defines colour bit flags. Pure sets all three bits, so its value is 1 | 2 | 4 = 7.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[Flags]
public enum WaterType
{
    Poison = 0,
    Purple = 1,
    Yellow = 2,
    Red = 4,
    Pure = Purple | Yellow | Red
}
