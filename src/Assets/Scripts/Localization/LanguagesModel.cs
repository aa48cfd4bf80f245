/*
 * Serializable wrapper holding an array of JsonItem entries as one object.
 */
using UnityEngine;

[System.Serializable]
public class JsonList
{
    public JsonItem[] items;
}
