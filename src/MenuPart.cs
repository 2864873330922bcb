using UnityEngine;
using DG.Tweening;
using WelbeVel.UI;
using System;

/// <summary>
/// Pooled scroll list entry that holds one data item and shows selection through scale and tint.
/// </summary>
public class MenuPart<T> : PooledScrollRectElement<T>
{
    protected LocalScale localScale;
    protected ColorTint colorTint;
    protected T myPart;
    public T MyPart
    {
        get { return myPart; }
    }
    private Action<MenuPart<T>> onSelected;

    protected bool isSelected;
    public bool IsSelected
    {
        get { return isSelected; }
    }

    private int index;

    #region System Methods
    public virtual void Awake()
    {
        // LocalScale and ColorTint must be on the same object; LocalSelect and Deselect use them
        // without null checks.
        localScale = GetComponent<LocalScale>();
        colorTint = GetComponent<ColorTint>();
    }

    public override void Setup(int placement, System.Collections.Generic.List<T> allData)
    {
        // A placement past the end of the data is ignored, leaving the previous item and index in
        // place.
        if(placement >= allData.Count)
        {
            return;
        }
        SetPart(allData[placement],allData,placement);
        index = placement;
    }

    public override void SetCallback(Action<MenuPart<T>> cb)
    {
        onSelected = cb;
    }

    public override int GetIndex()
    {
        return index;
    }
    #endregion
    #region Base Methods
    /// <summary>
    /// This function is useful when a menu part has another display that doesn't display all the data that is stored in the part.
    /// 
    /// i.e. The Armor mespart has a 3D image of the armor that would be weared on the mech. Setting this up on the menu part to show
    /// the selled ArmorSlotData might not be necessary. The data would be acceesable with MyPart
    /// </summary>
    /// <param name="part"></param>
    public virtual void SetPart(T part)
    {
        myPart = part;
    }

    public virtual void SetPart(T part, System.Collections.Generic.List<T> allData, int placement)
    {
        SetPart(part);
    }
    #endregion
    #region Selection Methods
    public virtual void RefreshLabels()
    {

    }
    public virtual void Select()
    {

        // The callback fires only on the change from unselected to selected, so selecting twice
        // notifies once.
        if(!isSelected && onSelected != null)
        {
            onSelected(this);
        }

        LocalSelect();      
    }

    /// <summary>
    /// Marks the entry selected without notifying, e.g. to mirror a selection made elsewhere.
    /// </summary>
    public void LocalSelect()
    {
        isSelected = true;
        localScale.SetDown();
        colorTint.SetDown();
    }

    public virtual void Deselect()
    {
        isSelected = false;
        localScale.SetUp();
        colorTint.SetUp();
    }

    #endregion

}
