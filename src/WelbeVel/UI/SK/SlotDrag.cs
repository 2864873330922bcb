/*
 * Makes a UI object a drop target that holds a list of draggable keys sharing its DragMenuID. It
 * decides whether an entering key may attach and lines attached keys up again through RefreshKeys.
 * The trigger collider stays off until EventManager.OnKeyDrag reports a matching drag. Collision
 * callbacks store the touching key in curDragable and hand it to the key's EnteringSlot or
 * LeavingSlot. When the slot belongs to a SlotScroll, it mirrors the scroll's item list at
 * ItemIndex. In that case keys are hidden rather than detached, and one hidden key is kept in
 * DisabledKey for SetScrollItem to reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Called also a droppable. The SlotDrag is able to receive keys. Make sure its trigger collider is greater than neighbouring objects.
    /// If you want to remove the SlotDrag, while keeping a box that shows empty space, disable the sprite of the backed instead.
    /// This way the RectTransform stays intact and your UI layout won't be affected.
    /// What if the user should see that there is a slot there when it has a key in it? Just create a sprite in the key to serve as a border.
    /// </summary>
    public abstract class SlotDrag<T> : UIDroppable, KeyCollision, SlotDrag
    {
        #region INSPECTOR VARIABLES AND RELATED METHODS
        /// <summary>
        /// Groups slots and keys: keys with another DragMenuID are rejected by CheckSlotProperties
        /// and ignored by EnteredByKey, and onKeyDrag only toggles the collider when the dragged
        /// menu ID equals this one.
        /// </summary>
        [RegistrationIDAttribute][Header("Basic Functionality")] [Space()]
        public string DragMenuID;
        [MenuNameAttribute()]
        public string MenuID;
        public string Window;
        /// <summary>
        /// When set, InitSliderSlot clones this key instead of the scroll's default key.
        /// </summary>
        public KeyDrag<T> KeyToStartWith;
        /// <summary>
        /// Holds the key hidden by DisableKey so SetScrollItem can bring it back when an item
        /// arrives; EnableKey clears it once that same key is enabled again.
        /// </summary>
        public KeyDrag<T> DisabledKey;
        public Vector2 KeySize;
        /// <summary>
        /// Where the key will finally be after being attached. Can be changed at runtime.
        /// </summary>
        [Tooltip("If you don't want the Key to be place in the middle.")]
        [HideInInspector]
        public Vector3 PlacementOffset;
        /// <summary>
        /// Copied onto the collider in SetCollider, so it must be set before the collider is
        /// configured.
        /// </summary>
        [HideInInspector]
        public Vector2 myCollOffset;
        [HideInInspector]
        public Transform ScrollKeyParent;
        /// <summary>
        /// The key attached to this slot.
        /// </summary>
        [HideInInspector]
        public List<KeyDrag<T>> AttachedKeys = new List<KeyDrag<T>>();
        /// <summary>
        /// If more than one key can be attached to the slot, this offsets them.
        /// </summary>
        [Tooltip("When multiple keys are attached, how much offset for each key.")]
        public Vector3 MultiplePlacementOffset = new Vector3(0, -20, 0);
        /// <summary> Events </summary>
        public UnityEvent onAccepted;
        /// <summary>
        /// onAdded fires on every AddKey call and onRemoved on every RemoveKey call, even when the
        /// key was already attached or was not attached at all.
        /// </summary>
        public UnityEvent onRejected;
        public UnityEvent onAdded;
        public UnityEvent onRemoved;
        /// <summary> Slot Stats </summary>
        [Range(0,100)]
        public float maxWeight = 1.0f;
        /// <summary>
        /// Sets the parent of this slot back to the value you defined while creating the SlotSystem
        /// </summary>
        private Transform defaultParent;
        [HideInInspector]
        protected Color defaultColor = new Color(255, 255, 255); //we start with to have no color tint
        public bool AllowSwitch = true;
        public int ItemIndex;
        public SlotScroll<T> SlotScroll;
        [HideInInspector]
        public int ScrollSelectedIndex = -1;
        private int prevScrollSelectedIndex = -1;

        public virtual float GetMaxweight(){
            return maxWeight; 
        }
        
        /// <summary>
        /// Weight here is the number of attached keys, not the sum of their Getweight values;
        /// SetCurrentWeight does nothing in this class, so a subclass tracking real weight has to
        /// override both.
        /// </summary>
        public virtual float GetCurrentweight(){
            return AttachedKeys.Count;
        }
        public virtual void SetCurrentWeight(float p_addedWeight){}
        [HideInInspector]
        public KeyInteraction PooledInteraction { get; set; }
        /// <summary>
        /// Checks run in order and the first failure returns Reset: a different menu ID; moving a
        /// key that already sits in a scroll slot into this scroll slot when the scroll forbids
        /// relocation; no room for one more. Only after all of them pass is the item-specific check
        /// asked.
        /// </summary>
        public virtual KeyInteraction CheckSlotProperties(KeyDrag<T> p_enteringKey, KeyDrag<T> p_occupyingKey = null)
        {
            if(p_enteringKey.DragMenuID != DragMenuID){
                Debug.LogError("Different drag menu. Cannot interact.");
                return KeyInteraction.Reset;
            }
            // All three conditions must hold: this slot is in a scroll, the key already has a
            // slot, and relocation is turned off; a key with no slot yet always passes.
            if(SlotScroll != null && p_enteringKey.CurSlot != null && !SlotScroll.PlayerCanRelocateScrollKeys){
                if(p_enteringKey.CurSlot.SlotScroll != null){
                    Debug.LogError("Not allowed to relocate within a scrollbar.");
                    return KeyInteraction.Reset;
                }
            }
            if(GetCurrentweight() + 1 <= GetMaxweight()){
                Debug.Log("Success:" + GetCurrentweight() + " + 1f <= " + GetMaxweight());
                return CheckItemSlotProperties(p_enteringKey,  p_occupyingKey);
            }
            else{
                Debug.Log("Failure" + GetCurrentweight() + " 1f <= " + GetMaxweight());
                return KeyInteraction.Reset;
            }
        }

        /// <summary>
        /// Default answer once capacity is fine; subclasses override this to apply rules about the
        /// item the key carries.
        /// </summary>
        public virtual KeyInteraction CheckItemSlotProperties(KeyDrag<T> p_enteringKey, KeyDrag<T> p_occupyingKey = null)
        {
            return KeyInteraction.Attach;
        }

        public virtual void SaveSlot(){
            Debug.LogError("No save command found.");
        }
        public static void SaveSlots(string DragMenuId = "RandomNameYouWillNeverUse"){
            int t_index = SlotAndKeyManager.Instance.GetGroupIndex(DragMenuId);
        }
        private static void SaveSlotsBasedOnId(string DragMenuId){
        }
        #endregion
        #region SLOT INITIALIZATION

        /// <summary>
        /// Awake runs base setup first, so InitSlot can rely on whatever the base class prepared,
        /// such as the collider.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            InitSlot();
        }

        protected virtual void InitSlot()
        {
            // Undefined marks that no interaction has been decided yet; onKeyDrag resets it to
            // this as well.
            PooledInteraction = KeyInteraction.Undefined;
            defaultColor = Color.white;
        }

        public void SetupDragSlot(string p_dragID = "")
        {
            // An empty ID falls back to the first name registered in the manager, but only when a
            // manager exists in the scene; otherwise the empty string is kept.
            DragMenuID = (p_dragID == string.Empty && FindObjectOfType<SlotAndKeyManager>() != null) ? SlotAndKeyManager.Instance.Names[0] : p_dragID;
        }

        protected virtual void OnEnable()
        {
            // The handler is attached to the event on EventManager while enabled and detached in
            // OnDisable, so a disabled slot no longer toggles its collider.
            EventManager.OnKeyDrag += onKeyDrag;
        }

        protected virtual void OnDisable()
        {
            EventManager.OnKeyDrag -= onKeyDrag;
            // Deselect runs after unsubscribing so a slot being disabled does not remain selected.
            Deselect();
        }

        protected override void SetCollider()
        {
            base.SetCollider();
            // Starts off so idle slots raise no trigger callbacks; onKeyDrag turns it on only
            // while a key of the same menu is being dragged.
            myColl.enabled = false;
            myColl.offset = myCollOffset;
        }

        public virtual void SetClickControls(bool p_useClickControls)
        {
    
        }

        /// <summary>
        /// The parent can be changed after the manager has taken count.
        /// </summary>
        private void Start()
        {
            // Taken in Start rather than Awake, so any reparenting done between the two is what
            // gets recorded.
            defaultParent = transform.parent;
        }
        UnityEngine.UI.LayoutElement layoutElement;
        /// <summary>
        /// Created lazily: the first access adds a new LayoutElement component and caches it, and
        /// later accesses reuse the cached one.
        /// </summary>
        protected UnityEngine.UI.LayoutElement _layoutElement
        {
            get{
                if(layoutElement == null){
                    layoutElement = gameObject.AddComponent<UnityEngine.UI.LayoutElement>();
                }
                return layoutElement;
            }
            set{
                layoutElement = value;
            }
        }
        public int ScrollIndex { get; set; }
        public virtual void SetItemIndex(int p_index){
            ItemIndex = p_index;
        }
        /// <summary>
        /// p_placement must index into p_itemListData; with 5 items, a placement of 5 logs an error
        /// and returns before any field is touched. After that, the scroll references and size are
        /// stored before the key is created, so the new key sees its slot already sized.
        /// </summary>
        public void InitSliderSlot(SlotScroll<T> p_scroll, int p_placement, List<T> p_itemListData, KeyDrag<T> p_defaultKeyToInstantiate, Transform p_keyParent, float p_slotSize, float p_keySize)
        {
            if(p_placement >= p_itemListData.Count){
                Debug.LogError("Mathmatical error. Should not display this message.");
                return;
            }
            SlotScroll = p_scroll;
            ScrollKeyParent = p_keyParent;
            ScrollIndex = p_placement;
            KeySize = new Vector2(p_keySize, p_keySize);
            ResizeSlot(p_slotSize);
            KeyDrag<T> t_key = (KeyToStartWith != null) ? KeyToStartWith : p_defaultKeyToInstantiate;
            if (t_key != null)
            {
                // The menu ID is written onto the template before cloning so the clone inherits
                // it.
                t_key.DragMenuID = DragMenuID;
                T t_item = p_itemListData[p_placement];
                CreateKey(t_key, t_item, p_placement);
            }
            else{
                Debug.Log("<color=red>No key spawned. </color><color=white>Assign keys in either the slot or the slotscroll inspector.</color>");
            }
        }       

        /// <summary>
        /// Negative sizes are ignored, and nothing changes when the size already matches the
        /// collider width; a size of 64 gives a 64 by 64 collider and a minimum layout size of 64.
        /// </summary>
        public void ResizeSlot(float p_slotSize){
            
            if(p_slotSize >= 0){
                if(p_slotSize != myColl.size.x){
                    myColl.size = new Vector2(p_slotSize, p_slotSize);
                    _layoutElement.minHeight = p_slotSize;
                    _layoutElement.minWidth = p_slotSize;
                }
            }
        }
        public void SetSlotParent(Transform p_parent, bool p_worldPositionStays = true){
            transform.SetParent(p_parent, p_worldPositionStays);
        }
        public void SyncKeysAndItem<AnyItem>(AnyItem p_item){
            
        }
        /// <summary>
        /// When keys are not required, each attached key's GameObject is deactivated, but the keys
        /// stay in AttachedKeys and keep their weight.
        /// </summary>
        public void RepurposeAttachedKeys(bool p_requiresKey){
            if(p_requiresKey == false){
                for (int i = AttachedKeys.Count, j = 0; j < i; j++)
                {
                    KeyDrag<T> t_key = AttachedKeys[j];
                    t_key.gameObject.SetActive(false);
                }
                return;
            }
            if(AttachedKeys.Count > 0){
                //keys have already been set in the slot.
                return;
            }
            //looks like no keys where in the slot.
            if(SlotScroll.InactiveKeys.Count > 0){

            }
        }

        public virtual void SwitchKeyEnabled(KeyDrag<T> p_keyToSwitch){
            // The new state is the opposite of the key component's enabled flag, so calling this
            // twice restores the original state.
            bool t_boolSwitch = !p_keyToSwitch.enabled;
            SwitchKeyEnabled(p_keyToSwitch, t_boolSwitch);
        }

        public virtual void SwitchKeyEnabled(KeyDrag<T> p_keyToSwitch, bool p_bool){
            if(p_bool){
                EnableKey(p_keyToSwitch);
            }
            else{
                DisableKey(p_keyToSwitch);
            }
        }
        /// <summary>
        /// Adds key to slot.
        /// Uses the keys own set item.
        /// </summary>
        /// <param name="p_keyToEnable"></param>
        public virtual void EnableKey(KeyDrag<T> p_keyToEnable){
            // Enabling happens first; the existing note explains where the item comes from.
            p_keyToEnable.ChangeKeyEnabled(true);
            // In a scroll, the item comes from the scroll list at ItemIndex, so ItemIndex has to
            // be in range. Outside a scroll, the key keeps its own item.
            if(SlotScroll != null){
                T t_itemData = SlotScroll._scrollItemList[ItemIndex];
                p_keyToEnable.item = t_itemData;
                p_keyToEnable.SetItemImageSprite(t_itemData);
            }
            // Guarding on membership lets an already attached key be re-enabled without being
            // listed twice or adding its weight twice; CurIndex is looked up after the add, so it
            // is correct in both cases.
            bool t_isNew = !AttachedKeys.Contains(p_keyToEnable);
            if(t_isNew){
                AttachedKeys.Add(p_keyToEnable);
            }
            p_keyToEnable.CurSlot = this;
            p_keyToEnable.CurIndex = AttachedKeys.IndexOf(p_keyToEnable);
            if(t_isNew){
                SetCurrentWeight(p_keyToEnable.Getweight());
            }
            p_keyToEnable.SetKeyPositionOnSlot();
            RefreshKeySiblingsAsLast();
            if(DisabledKey == p_keyToEnable){
                DisabledKey = null;
            }
        }
        /// <summary>
        /// Makes the key inactive. Intended for scroll views, when the item of a certain index has been set to null.
        /// </summary>
        /// <param name="p_keyToDisable"></param>
        public virtual void DisableKey(KeyDrag<T> p_keyToDisable){
            // Order matters: the key is deselected and switched off, then removed and its weight
            // subtracted, before the remaining keys are lined up again.
            p_keyToDisable.Deselect();
            p_keyToDisable.ChangeKeyEnabled(false);
            AttachedKeys.Remove(p_keyToDisable);
            SetCurrentWeight(-p_keyToDisable.Getweight());
            // In a scroll, disabling also removes the scroll item at ItemIndex.
            if(SlotScroll != null){
                SlotScroll.RemoveItem(ItemIndex);
            }
            // Only one hidden key is remembered; disabling a second one logs an error and keeps
            // the first in DisabledKey.
            if(DisabledKey == null){
                DisabledKey= p_keyToDisable;
            }
            else{
                Debug.LogError("Disabled a key, while one was already present.");
            }
            // Uses the disabled key's own move time and override true to close the gap it left.
            RefreshKeys(p_keyToDisable.MoveTime, null, true);
            RefreshKeySiblingsAsLast();
        }

        /// <summary>
        /// Used to create a key, must hold a KeyDrag<T>.
        /// Keys have already been set, now attach it to the slot.
        /// </summary>
        /// <param name="p_keyToSpawn"></param>
        public void CreateKey(KeyDrag<T> p_keyToSpawn, int p_temp = -1){
            // The clone is added first, so it is already in AttachedKeys with CurSlot set before
            // it is parented, positioned and sized.
            KeyDrag<T> t_key = Object.Instantiate(p_keyToSpawn);
            AddKey(t_key);
            t_key.SolveKeyParenting();
            t_key.SetKeyPositionOnSlot();
            t_key.SetKeySizeOnSlot();
            if(p_temp != -1){
                // The number is appended to the clone's name so several clones can be told apart.
                t_key.name += p_temp;
            }
        }

        /// <summary>
        /// Use for cases when a new item is needing to be added to the EMPTY slot. For example, replenish a face on the klack game.
        /// It does not switch items in an existing key, as you should just take the existing key from this slot.
        /// </summary>
        /// <param name="p_keyToInstantiate"></param>
        /// <param name="p_item"></param>
        /// <param name="p_temp"></param>
        public void CreateKey(KeyDrag<T> p_keyToInstantiate, T p_item, int p_temp = -1){
            // Setup is applied to the template before cloning, so the clone starts with this slot
            // and menu ID.
            p_keyToInstantiate.SetupKey(DragMenuID, this);
            CreateKey(p_keyToInstantiate, p_temp);            
            // Outside a scroll the newest key, which is the last one in the list, gets the item
            // here; inside a scroll no item is set here, because EnableKey reads it from the
            // scroll list.
            if(SlotScroll == null){  
                SetItemForKey(AttachedKeys[AttachedKeys.Count - 1], p_item);
            }
        }

        public void SetItemForKey(KeyDrag<T> p_keyToUpdate, T p_item){
            // A null item hides the key. Otherwise the key is enabled first and the item is set
            // afterwards, so inside a scroll p_item replaces whatever EnableKey took from the
            // scroll list.
            if(p_item == null){
                DisableKey(p_keyToUpdate);
                return;
            }
            EnableKey(p_keyToUpdate);
            p_keyToUpdate.SetItem(p_item);
        }
        /// <summary>
        /// Should only get called by scrollies.
        /// </summary>
        /// <param name="p_item"></param>
        public void SetScrollItem(T p_item){
            // On a null item only the first attached key is hidden, and a slot with no keys does
            // nothing.
            if(p_item == null){
                for (int i = 0; i < AttachedKeys.Count; i++)
                {
                    Debug.Log("KeY: " + AttachedKeys[i]);
                }
                if(AttachedKeys.Count > 0){
                    DisableKey(AttachedKeys[0]);
                    return;
                }
                return;
            }
            // With no attached keys, the key saved in DisabledKey is reused, so a key must have
            // been hidden earlier by DisableKey.
            if(AttachedKeys.Count == 0){
                DisabledKey.SetItem(p_item);
                EnableKey(DisabledKey);
            }
            else{
                // An attached key is deselected before its item changes, so no selection stays on
                // the old item.
                AttachedKeys[0].Deselect();
                AttachedKeys[0].SetItem(p_item);
            }
        }
        /// <summary>
        /// The clone is sized 80 by 80, moved into the void and has its drag component turned off;
        /// it is never added to AttachedKeys.
        /// </summary>
        public void SpawnKeyInVoid(KeyDrag<T> p_keyToSpawn, int p_temp){
            KeyDrag<T> t_key = Instantiate(p_keyToSpawn);
            t_key.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(80,80);
            SlotAndKeyGroup p_group = SlotAndKeyManager.Instance.GetGroup(DragMenuID);
            
            t_key.ParentToVoid();
            t_key.enabled = false;
            t_key.name += p_temp;
        }

        public int GetScrollIndex()
        {
            return ScrollIndex;
        }

        public int GetItemIndex()
        {
            return ItemIndex;
        }

        #endregion

        #region COLLISION SOLVERS
        public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Subclasses see the click before the base pointer handling runs.
            CheckForClickInputs();
            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData){
            base.OnPointerUp(eventData);
        }

        protected virtual void CheckForClickInputs(){
        }
        /// <summary>
        /// Turns the trigger on and off for this slot.
        /// </summary>
        /// <param name="p_dragMenuID"></param>
        /// <param name="p_drag"></param>
        protected void onKeyDrag(string p_dragMenuID, bool p_drag){
            // The collider follows the drag state only for this slot's menu, but PooledInteraction
            // is reset on every slot for every drag event.
            if(DragMenuID == p_dragMenuID){
                myColl.enabled = p_drag;
            }
            PooledInteraction = KeyInteraction.Undefined;
        }

        public override void OnTriggerEnter2D(Collider2D p_col)
        {
            // The touching key has to be stored first, because EnteredByKey falls back to
            // curDragable.
            SetDragComponentFromCollider(p_col);
            EnteredByKey();
        }

        public override void OnTriggerExit2D(Collider2D p_col)
        {
            ExitedByKey();
        }
        
        protected virtual void SetDragComponentFromCollider(Collider2D _col)
        {
            // The key component may be on the collider's own object or on one of its children.
            KeyDrag<T> t_key = _col.transform.GetComponent<KeyDrag<T>>();
            if(t_key == null){
                t_key = _col.transform.GetComponentInChildren<KeyDrag<T>>();
            }
            curDragable = t_key;
        }

        /// <summary>
        /// Uses curDragable when no key is passed; a null key or a key from another menu is
        /// ignored; otherwise the key itself handles the entry through EnteringSlot.
        /// </summary>
        public virtual void EnteredByKey(KeyDrag<T> p_key = null)
        {
            if(p_key == null){
                p_key = curDragable as KeyDrag<T>;
            }
            if(p_key != null){
             if(DragMenuID != p_key.DragMenuID){
                 return;
             }
            }
            else{
                return;
            }
            p_key.EnteringSlot(this);
        }

        public virtual void ExitedByKey(KeyDrag<T> p_key = null)
        {
            // Returns when nothing is stored in curDragable, even if a key was passed in.
            if(curDragable == null){return;}
            if(p_key == null){
                p_key = curDragable as KeyDrag<T>;
            }
            if(p_key != null){
                if(p_key.CurSlot == this){
                    // Set when a key leaves the slot it is attached to, marking that it has moved
                    // away from where it started.
                    p_key.HasLeftStartArea = true;
                }
                p_key.LeavingSlot(this);
                // Cleared so a later exit without a new entry does nothing.
                curDragable = null;
            }
        }
        #endregion
        #region SLOT INTERACTIONS
      
        public virtual void SolveSelectInteraction()
        {
        }
        /// <summary>
        /// Nullarity is used in situations when a SlotDrag script is selected by a keybutton requiring a menu.
        /// </summary>
        /// <param name="p_button"></param>
        public virtual void SolveSelectInteraction(UIButton p_button = null){
        }

        public virtual void SolveDeselectInteraction()
        {
        }

        /// <summary>
        /// This method of stacking, where you have overrides with references is... terrible....
        /// </summary>
        /// <param name="p_slot"></param>
        protected virtual void SolveSlotSelectInteraction(SlotDrag<T> p_slot)
        {

        }

        protected virtual void SolveSlotSelectInteraction(List<SlotDrag<T>> p_slots)
        {

        }

        protected virtual void SolveSlotDeselectInteraction()
        {
        }

        protected virtual void SolveKeySelectInteraction(KeyDrag<T> p_key)
        {
        }

        protected virtual void SolveKeySelectInteraction(List<KeyDrag<T>> p_keys)
        {
        }

        protected virtual void SolveKeyDeselectInteraction()
        {
        }
        #endregion

        #region SELECTION
        public virtual void Select()
        {
        }

        public virtual void Deselect()
        {
        }
        #endregion

        #region SORTING
        /// <summary>
        /// A duplicate changes neither the list nor the weight; a new key gets the last index, for
        /// example 2 when two keys were already attached.
        /// </summary>
        public virtual void AddKey(KeyDrag<T> p_keyToAdd){
            if (!AttachedKeys.Contains(p_keyToAdd))
            {
                AttachedKeys.Add(p_keyToAdd);
                p_keyToAdd.CurSlot = this;
                p_keyToAdd.CurIndex = AttachedKeys.Count - 1;
                SetCurrentWeight(p_keyToAdd.Getweight());
                RefreshKeySiblingsAsLast();
            }

            if (onAdded != null)
            {
                onAdded.Invoke();
            }
        }

        /// <summary>
        /// In a scroll the key is hidden through the DisableKey path, which also removes the scroll
        /// item. Otherwise it is detached with CurSlot null and CurIndex -1. Refreshing and
        /// onRemoved happen in every case.
        /// </summary>
        public virtual void RemoveKey(KeyDrag<T> p_key)
        {

            if (AttachedKeys.Contains(p_key))
            {
                //if you are a scrollbar you must not accomplish this.
                if(SlotScroll != null){
                    Debug.Log("This key should not be removed, but it should be duplicated. Then the original needs to be hidden.");
                    SwitchKeyEnabled(p_key, false);
                }
                else{
                    AttachedKeys.Remove(p_key);
                    p_key.CurSlot = null;
                    p_key.CurIndex = -1;
                    SetCurrentWeight(-p_key.Getweight());
                }
            }
            RefreshKeys(p_key.MoveTime, null, true);
            if (onRemoved != null)
            {
                onRemoved.Invoke();
            }
        }

        public virtual void SortLast(KeyDrag<T> p_key)
        {
            // Moves the key to the end of the list, so the keys after it shift down by one, and
            // the key is drawn in front of the others.
            if (AttachedKeys.Contains(p_key))
            {
                AttachedKeys.Remove(p_key);
                AttachedKeys.Add(p_key);
                p_key.CurIndex = AttachedKeys.Count - 1;
            }
            RefreshKeySiblingsAsLast();
        }

        public virtual void SetKey(KeyDrag<T> p_key, int p_index)
        {
            // p_index must already be in range; the replaced key's CurSlot and the slot weight are
            // left as they were.
            AttachedKeys[p_index] = p_key;
            p_key.CurIndex = p_index;
            RefreshKeySiblingsAsLast();
        }


        /// <summary>
        /// The use for scrollbars is when all have been moved in and you don't need time to line them up.
        /// A coroutine is used when there is a risk of "jumbling". Which is not needed for scrollbars.
        /// </summary>
        /// <param name="p_duration"></param>
        /// <param name="p_keyToExclude"></param>
        /// <param name="p_override"></param>
        public virtual void RefreshKeys(float p_duration = -1.0f, KeyDrag<T> p_keyToExclude = null, bool p_override = false, bool p_setLast = false, float p_timeBetween = -1)
        {
            // An empty slot returns before the manager is queried.
            int t_count = AttachedKeys.Count;
            if(t_count <= 0){
                return;
            }
            // -1 means the manager's default move time.
            p_duration = (p_duration == -1.0f) ? SlotAndKeyManager.Instance.DefaultMoveTime : p_duration;
            
            // -1 means the gap is the duration times RefreshMultiplier; a duration of 0.5 with a
            // multiplier of 0.2 gives 0.1.
            p_timeBetween = (p_timeBetween == -1) ? 
                            p_duration * SlotAndKeyManager.Instance.RefreshMultiplier : p_timeBetween;
            // Keys are moved to the end of the sibling order in list order, so the last key in the
            // list ends up drawn on top.
            if(p_setLast){
                for (int i = 0; i < t_count; i++)
                {
                    //Refresh
                    KeyDrag<T> t_key = AttachedKeys[i];
                    if (t_key == p_keyToExclude || t_key == null)
                    {
                        continue;
                    }
                    t_key.Target.SetAsLastSibling();
                    
                }
            }
            RefreshKeySiblings(p_duration,p_keyToExclude, p_override);
        }

        /// <summary>
        /// Moves keys one at a time and waits p_time between moves; t_index counts only the keys
        /// that were moved, so a skipped key leaves no gap in the positions.
        /// </summary>
        IEnumerator RefreshKeys(float p_time, float p_duration, KeyDrag<T> p_keyToExclude, bool p_override)
        {
            int t_count = AttachedKeys.Count;
            int t_index = 0;
            WaitForSeconds t_timer = new WaitForSeconds(p_time);
            for(int i = 0; i < t_count; i++)
            {
                // Because the loop yields, the list can shrink between steps; stopping then avoids
                // reading past its end.
                if (t_count > AttachedKeys.Count)
                {
                    break;
                }
                KeyDrag<T> t_key = AttachedKeys[i];
                if (t_key == p_keyToExclude || t_key == null)
                {
                    UnityEngine.Debug.LogError("Skipping key: " + (t_key != null ? t_key.name : "null"));
                    continue;
                }
                t_key.MoveToRefresh(this, p_duration, t_index, p_override);
                t_index += 1;
                yield return t_timer;
            }
        }
        
        public void RefreshKeySiblings(float p_duration, KeyDrag<T> p_keyToExclude, bool p_override)
        {
            int t_count = AttachedKeys.Count;
            int t_index = 0;
            // The same walk as the coroutine but without waiting: for keys [A, excluded B, C], A
            // gets position 0 and C gets 1.
            for (int i = 0; i < t_count; i++)
            {
                if (t_count > AttachedKeys.Count)
                {
                    break;
                }
                KeyDrag<T> t_key = AttachedKeys[i];
                if (t_key == p_keyToExclude || t_key == null)
                {
                    UnityEngine.Debug.LogError("Skipping key: " + (t_key != null ? t_key.name : "null"));
                    continue;
                }
                t_key.MoveToRefresh(this, p_duration, t_index, p_override);
                t_index += 1;
            }
        }

        /// <summary>
        /// Sets each key's Target last in list order, so the key at the end of AttachedKeys is
        /// frontmost.
        /// </summary>
        public void RefreshKeySiblingsAsLast()
        {
            int t_count = AttachedKeys.Count;
            if(t_count <= 0){return;}
            for (int i = 0; i < t_count; i++)
            {
               KeyDrag<T> t_key = AttachedKeys[i];
               t_key.Target.SetAsLastSibling();
            }
        }

        public virtual List<KeyDrag<T>> GetKeys()
        {
            // Returns the slot's own list, so changes made by the caller change the slot itself.
            return AttachedKeys;
        }

        #endregion

        #region Effect

        public virtual void AvailableEffect(bool p_active)
        {
            ApplyColor(p_active);
        }
        bool useEffects = false;
        Color prevColor;
        /// <summary>
        /// Nothing happens unless useEffects is true. Attach shows green, Reset red and Switch
        /// blue; on the start slot these become yellow, magenta and cyan. Other interactions keep
        /// the colour, and the previous colour is saved before any change.
        /// </summary>
        public virtual void HoverEffect(KeyInteraction p_interaction, bool p_isStartSlot = false){
            if(!useEffects){return;}
            prevColor = _graphic.color;
            switch (p_interaction)
            {
                case KeyInteraction.Attach:
                    _graphic.color = (!p_isStartSlot) ? Color.green : Color.yellow;
                break;
                case KeyInteraction.Reset:
                    _graphic.color = (!p_isStartSlot) ? Color.red : Color.magenta;
                break;
                case KeyInteraction.Switch:
                    _graphic.color = (!p_isStartSlot) ? Color.blue : Color.cyan;
                break;
                case KeyInteraction.Refresh:
                break;
                case KeyInteraction.Drop:
                break;
                case KeyInteraction.Undefined:
                break;
                default:
                break;
            }
        }

        public virtual void RevertEffect(bool p_backToDefault = false)
        {
            if(!useEffects){return;}
        }

        public virtual void ApplyColor(bool p_showColor)
        {
            SlotAndKeyGroup t_group = SlotAndKeyManager.Instance.GetGroup(DragMenuID);
        }
        #endregion

        #region Slot
        public override void Reset()
        {
            base.Reset();
            // Reset runs when the component is reset in the editor, and the message is logged only
            // when no manager instance exists.
            if (SlotAndKeyManager.Instance == null)
            {
                Debug.Log("Slot and Key Manager has been spawned at the botom of the scene hierarchy.");
            }
        }
        #endregion
    }




}
