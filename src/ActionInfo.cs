/*
 * Holds a water colour and an integer amount together as one value.
 */
using System.Xml.Serialization;

public struct ActionInfo
{
    public WaterType WaterType;
    public int Amount;
}
