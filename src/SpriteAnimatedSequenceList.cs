/*
 * Groups sprites so that one end action fires when none of them is still ACTIVE. AddToItems sets
 * each sprite's state and points the sprite's end action at this list's ActionOnEnding.
 * BeginDoubleAnimations starts every sprite's property animations on its canvas clone, and each
 * sprite that finishes calls back here so the count is checked again.
 */
using System;
using System.Collections.Generic;

//Add reference to core .NET assembly: WindowsBase.dll
//Add reference to .NET assembly: PresentationCore.dll, PresentationFramework.dll , NLog
//Add using directives

namespace WpfGameLib
    {
    public class SpriteAnimatedSequenceList
        {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private object mSeqEndArg;
        private Action<object> mSeqEndAction;

        private List<SpriteAnimatedSequenceImage> Items { get; set; }
        public int Count { get { return Items.Count; } }

        public SpriteAnimatedSequenceList()
            {
            Items = new List<SpriteAnimatedSequenceImage>();
            SetEnding(null, null);
            }

        public SpriteAnimatedSequenceList(Action<object> aSeqEndAction, object aSeqEndArg)
            {
            Items = new List<SpriteAnimatedSequenceImage>();
            SetEnding(aSeqEndAction, aSeqEndArg);
            }

        public void SetEnding(Action<object> aSeqEndAction, object aEndArg)
            {
            mSeqEndAction = aSeqEndAction;
            mSeqEndArg = aEndArg;
            }

        /// <summary>
        /// Overwrites the sprite's state and any end action it had; adding with INACTIVE or
        /// INFINITE leaves it out of the count, so the list can finish without it. Caller names
        /// follow position, so the first item is "sasi0".
        /// </summary>
        public void AddToItems(SpriteAnimatedSequenceImage aSasi, SpriteAnimatedProperty.AnimStates aActive)
            {
            aSasi.Active = aActive;
            String name = "sasi" + Items.Count;
            logger.Debug("AddToItems: name=" + name + " "+aActive+" (sasi: "+aSasi.Name+")");
            aSasi.SetEnding(ActionOnEnding, name);
            Items.Add(aSasi);
            }

        /// <summary>
        /// Drops the sprites only; their animations keep running and still call this list's
        /// ActionOnEnding.
        /// </summary>
        public void Clear()
            {
            Items.Clear();
            }

        /// <summary>
        /// A sprite sets itself INACTIVE before calling here. With two ACTIVE sprites, the first
        /// end counts 1 and waits, and the second counts 0 and runs the list's end action.
        /// </summary>
        public void ActionOnEnding(object aCaller)
            {
            string caller = aCaller as string;
            int activeCount = GetActiveCount();
            logger.Debug("SasL.ActionOnEnding: caller='" + (caller ?? "null") + "', activeCount=" + activeCount);
            if (activeCount < 1)
                {
                if (mSeqEndAction != null) mSeqEndAction(mSeqEndArg);
                }
            }

        private int GetActiveCount()
            {
            int activeCount = 0;
            foreach (SpriteAnimatedSequenceImage sasi in Items)
                {
                if (sasi.Active == SpriteAnimatedProperty.AnimStates.ACTIVE) ++activeCount;
                }
            return activeCount;
            }

        public void BeginDoubleAnimations(RectCanvas gc)
            {
            gc.Logit(NLog.LogLevel.Debug, "", "BeginDoubleAnimations: ");
            foreach (SpriteAnimatedSequenceImage sasi in Items)
                {
                sasi.BeginDoubleAnimation(gc);
                }
            }

        }
    }
