/*
 * Adds click-to-select on top of dragging. Enough clicks within the time window select the key,
 * and a slot click or another selection completes a placement. Selections are tracked per
 * RegistrationID in a static dictionary shared by all instances and capped by S_MaxSelectKeys.
 * When the cap is reached, MultiSelections picks which earlier key to drop. If a slot in the same
 * group is selected in UISlotClickControls, selecting the key attaches it there; if the last
 * selected key is a UIKeyAdvanced, that key resolves the pairing instead. A move that ends in a
 * different slot than it started from deselects the key when it completes.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
namespace WelbeVel.UI
{
    public class UIKeyClick : UIKeyBasic
    {
        [Space]
        [Header("Click Functionality")]
        public bool UseClickControls = true;
        /// <summary>
        /// Static cap shared by every key; with the default 1, selecting a key drops the previously
        /// selected one.
        /// </summary>
        public static float S_MaxSelectKeys = 1;
        public int ClicksNeededToSelect = 1;
        public float MaxTimeBetweenClicks = 0.3f;
        protected MultipleSelections MultiSelections = MultipleSelections.DeselectFirst;
        public float DistanceToDeselect = 2000000;
        public int FramesToDeselect = 30;
        protected bool LockClickControls = false;
        /// <summary>
        /// Consecutive clicks counted toward ClicksNeededToSelect; reset when the gap exceeds
        /// MaxTimeBetweenClicks, on selection and on deselect.
        /// </summary>
        protected int _curClicks = 0;
        protected int _currentClicks;
        public UnityEvent onSelected;
        public UnityEvent onDeselected;
        public UnityEvent onSelectAccepted;
        public UnityEvent onSelectRejected;
        float lastClick;
        float deprecatedDistance;
        /// <summary>
        /// Shared by all instances; each RegistrationID gets its own list of selected keys.
        /// </summary>
        public static Dictionary<string, List<UIKeyClick>> S_dicCurSelectedKeys = new Dictionary<string, List<UIKeyClick>>();

        /// <summary>
        /// Each key's Awake creates its group's list if missing and empties it, discarding entries
        /// added by keys that woke earlier.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (!S_dicCurSelectedKeys.ContainsKey(RegistrationID))
            {
                S_dicCurSelectedKeys.Add(RegistrationID, new List<UIKeyClick>());
            }

            List<UIKeyClick> curSelectedKeys = S_dicCurSelectedKeys[RegistrationID];

            if (curSelectedKeys.Count > 0)
            {
                curSelectedKeys.Clear();
            }
        }
        protected virtual void OnDisable()
        {

        }

        public void SetClickControls(bool p_useClickControls = true, int p_clicksToselect = 1, float p_timeBetweenClicks = 0.3f, MultipleSelections p_multiselections = MultipleSelections.DeselectFirst, float p_distanceToDeselect = 1000000, int p_framesToDeselect = 30)
        {
            UseClickControls = p_useClickControls;
            ClicksNeededToSelect = p_clicksToselect;
            MaxTimeBetweenClicks = p_timeBetweenClicks;
            MultiSelections = p_multiselections;
            DistanceToDeselect = p_distanceToDeselect;
            FramesToDeselect = p_framesToDeselect;
        }

        /// <summary>
        /// The base runs first, so the drag starts before clicks are counted; with UseDragControls
        /// false the base does nothing, but clicks still count.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            if (!UseClickControls)
                return;
            CheckForClickInputs();
        }
        protected override void ReleaseDragKey()
        {
           
            base.ReleaseDragKey();
        }

        protected void HideIfClickedOutside()
        {
        }


        /// <summary>
        /// Clicking an already selected key deselects it without counting. With
        /// ClicksNeededToSelect 2 and a 0.3 s window, clicks at 1.0 s and 1.2 s select; clicks at
        /// 1.0 s and 1.5 s reset the count at the second, leaving 1.
        /// </summary>
        protected virtual void CheckForClickInputs()
        {
            UnityEngine.Debug.Log("Atleast the click is registerd.");
            if (Time.realtimeSinceStartup > lastClick + MaxTimeBetweenClicks)
            {
                _curClicks = 0;
            }

            if (S_dicCurSelectedKeys[RegistrationID].Contains(this))
            {
                Deselect();
                return;
            }

            _curClicks++;
            lastClick = Time.realtimeSinceStartup;
            if (_curClicks >= ClicksNeededToSelect)
            {
                SolveSelection();
            }

        }

        /// <summary>
        /// An explicit slot wins, else the group's selected slot is used. Without any slot, a
        /// selected advanced key handles the pairing and this key is not selected itself.
        /// </summary>
        public virtual void SolveSelection(UISlotClickControls p_uiSlotClick = null)
        {
            _curClicks = 0;
            if (onSelected != null)
            {
                onSelected.Invoke();
            }

            if (p_uiSlotClick == null && UISlotClickControls.S_dicCurSelectedSlot.ContainsKey(RegistrationID))
                p_uiSlotClick = UISlotClickControls.S_dicCurSelectedSlot[RegistrationID];

            if (p_uiSlotClick == null)
            {
                int curSelectedKeys = S_dicCurSelectedKeys[RegistrationID].Count;
                if(curSelectedKeys > 0)
                {
                    UIKeyAdvanced selectedKeyAdv = S_dicCurSelectedKeys[RegistrationID][curSelectedKeys - 1] as UIKeyAdvanced;
                    if (selectedKeyAdv != null)
                    {
                        selectedKeyAdv.SolveKeyInteraction(this, selectedKeyAdv.ForceSelectKeySwitch);
                        return;
                    }
                }

                Select();
            }
            else
            {
                SolveSlotInteraction(p_uiSlotClick);
            }
        }

        /// <summary>
        /// Clears the group's selected keys first, ignoring MultiSelections. A key already in the
        /// slot stops there, a Reset verdict deselects it, and anything else attaches.
        /// </summary>
        protected virtual void SolveSlotInteraction(UISlotClickControls p_uiSlotClick)
        {
            SolveDeselection(true, MultipleSelections.DeselectAll);

            if (p_uiSlotClick.AttachedKeys.Contains(this))
                return;

            if (GetSlotInteraction(p_uiSlotClick) == KeyInteraction.Reset)
            {
                Deselect();
                return;
            }

            SolveSelectedAttachmentToSlot(p_uiSlotClick);
        }

        protected virtual void SolveSelectedAttachmentToSlot(UISlotClickControls p_uiSlotClick)
        {
            // The slot is deselected after attaching so the next click starts with no slot
            // selected.
            SolveAttachmentToSlot(p_uiSlotClick);
            p_uiSlotClick.Deselect(true);
        }

        /// <summary>
        /// Color.red is the selected tint unless the caller handles coloring.
        /// </summary>
        public virtual void Select(bool p_useDefaultColoring = true)
        {
            SolveDeselection();
            S_dicCurSelectedKeys[RegistrationID].Add(this);

            if (p_useDefaultColoring)
                ApplyColor(Color.red);
        }

        /// <summary>
        /// Acts only when one more selection would exceed S_MaxSelectKeys: with cap 1 and one key
        /// selected, 1 + 1 &gt; 1, so the configured key is dropped. DeselectAll walks backwards
        /// because Deselect removes from the same list.
        /// </summary>
        protected virtual void SolveDeselection(bool p_overWrite = false, MultipleSelections p_multiSelections = MultipleSelections.DeselectFirst)
        {
            if (!p_overWrite)
                p_multiSelections = MultiSelections;
            int curSelectedKeys = S_dicCurSelectedKeys[RegistrationID].Count;
            if (curSelectedKeys + 1 > S_MaxSelectKeys && curSelectedKeys > 0)
            {
                switch (p_multiSelections)
                {
                    case MultipleSelections.DeselectFirst:
                        S_dicCurSelectedKeys[RegistrationID][0].Deselect();
                        break;
                    case MultipleSelections.DeselectLast:
                        S_dicCurSelectedKeys[RegistrationID][curSelectedKeys - 1].Deselect();
                        break;
                    case MultipleSelections.DeselectNone:
                        break;
                    case MultipleSelections.DeselectAll:

                        for (int i = curSelectedKeys - 1; i >= 0; i--)
                        {
                            S_dicCurSelectedKeys[RegistrationID][i].Deselect();
                        }

                        break;
                }
            }
        }

        public virtual void Deselect(bool p_useDefaultColoring = true)
        {
            S_dicCurSelectedKeys[RegistrationID].Remove(this);
            _curClicks = 0;

            if (p_useDefaultColoring)
                ApplyColor(defaultColor);

            if (onDeselected != null)
            {
                onDeselected.Invoke();
            }
        }

        /// <summary>
        /// When the key finishes in a slot other than the one it started the drag in, the
        /// completion callback deselects it as well as refreshing.
        /// </summary>
        public override void MoveTo(Vector3 p_position)
        {
            // Held until Refresh runs at tween completion.
            LockClickControls = true;
            if (deprecatedDistance > 15f)
            {
                _curClicks = 0;
            }
            if (StartSlot != CurSlot || deprecatedDistance > DistanceToDeselect || deprecatedDistance > FramesToDeselect)
            {
                curTween = Target.DOMove(p_position, DefaultDropTime).OnComplete(OnMoveDeselect);
                if (onMove != null)
                {
                    onMove.Invoke();
                }
            }
            else
            {
                base.MoveTo(p_position);
            }
        }

        /// <summary>
        /// Deselects first, then runs the normal completion through OnMove.
        /// </summary>
        protected virtual void OnMoveDeselect()
        {
            Deselect();
            OnMove();
        }

        protected override void Refresh()
        {
            base.Refresh();
            LockClickControls = false;
        }
    }
}
