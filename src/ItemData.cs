/*
 * Defines the item kinds and a drop entry whose fields serialize as XML attributes.
 */
using System.Xml.Serialization;
using UnityEngine;

public enum PlayerItem
{
    Hint,
    Clear
}

public struct ItemDrop
{
    [XmlAttribute]
    public PlayerItem item;
    [XmlAttribute]
    public int count;
}
