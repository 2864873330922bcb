/*
 * Slides an ally command panel between two local positions in response to show and hide events,
 * and turns the index of a pressed order button into the matching order event. The screenIsVisible
 * flag makes repeated show or hide events do nothing until the opposite one arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class AllyOrders : MonoBehaviour {

    /// <summary>
    /// GiveCommand casts its integer argument to this enum, so values 0 to 3 map in declaration
    /// order; any other value matches no case and raises nothing.
    /// </summary>
    public enum AllyOrder
    {
        Attack,
        Follow,
        Stay,
        Take_Command
    }

    public float MoveDistance;

    public List<GameObject> Buttons = new List<GameObject>();

    public void Awake()
    {
        startPos = transform.localPosition;
        // The shown position is the resting position shifted along x by MoveDistance, with y kept.
        endPos = new Vector2(startPos.x + MoveDistance, startPos.y);
    }

    private AllyOrder lastOrder;
    private bool screenIsVisible;
    private Vector2 startPos;
    private Vector2 endPos;


    public void OnEnable()
    {
        EventManager.OnShowAllyCommandScreen += OnShowAllyCommandScreen;
        EventManager.OnHideAllyCommandScreen += OnHideAllyCommandScreen;
    }

    public void OnDisable()
    {
        EventManager.OnShowAllyCommandScreen -= OnShowAllyCommandScreen;
        EventManager.OnHideAllyCommandScreen -= OnHideAllyCommandScreen;
    }

    void ToggleScreen(bool show)
    {
        if(show)
        {
            for(int i = 0; i < Buttons.Count; i++)
            {
                Buttons[i].SetActive(true);
            }
            // Both slides take one second with snapping on; hiding only moves the panel back and
            // leaves the buttons active.
            transform.DOLocalMove(endPos, 1, true);
        }
        else
        {
            transform.DOLocalMove(startPos, 1, true);
        }
    }

    public void GiveCommand(int order)
    {
        lastOrder = (AllyOrder)order;

        switch(lastOrder)
        {
            case AllyOrder.Attack:
                EventManager.OrderAttack();
                break;
            case AllyOrder.Follow:
                EventManager.OrderFollow();
                break;
            case AllyOrder.Stay:
                EventManager.OrderStay();
                break;
            case AllyOrder.Take_Command:
                EventManager.OrderTakeCommand();
                break;
        }
    }

    void OnHideAllyCommandScreen()
    {
        if(screenIsVisible)
        {
            screenIsVisible = false;
            ToggleScreen(false);
        }
    }

    void OnShowAllyCommandScreen()
    {
        if(!screenIsVisible)
        {
            screenIsVisible = true;
            ToggleScreen(true);
        }
    }
}
