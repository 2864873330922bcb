/*
 * Serializable pairing of a special type with an integer amount.
 */
using System;
using UnityEngine;

[Serializable]
public class SpecialPowerInfo
{
    public SpecialType SpecialType;
    public int Ammount;
}
