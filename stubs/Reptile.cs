// Plain stand-in for the game's own classes (Assembly-CSharp): a combo meter that drains during a
// manual and ends it when empty, and the HUD bar that shows it.
using System.Runtime.CompilerServices;
using UnityEngine.UI;

namespace Reptile
{
    public class Ability
    {
        public Player p;
    }

    public class SlideAbility : Ability
    {
        public enum SlideState { Sliding, PerformingManual }

        // What one fixed step takes from the full meter (1).
        public const float MeterDrainPerStep = 0.125f;

        public SlideState slideState;

        public bool IsPerformingManual
        {
            get { return slideState == SlideState.PerformingManual; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixedUpdateAbility()
        {
            if (!IsPerformingManual) return;
            p.comboTimeOut = System.Math.Max(0f, p.comboTimeOut - MeterDrainPerStep);
            if (p.comboTimeOut <= 0f) ComboTimeout();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ComboTimeout()
        {
            slideState = SlideState.Sliding;
        }
    }

    public class GameplayUI
    {
        public Image comboTimeOutBar = new Image();
        public Image comboTimeOutBackdrop = new Image();
    }

    public class Player
    {
        private Ability ability;
        private SlideAbility slideAbility;
        private bool isAI;
        private GameplayUI ui;
#pragma warning disable CS0169 // set by the game's score display, read by the plug-in
        private float showLastScoreTimer;
#pragma warning restore CS0169

        // The combo meter: 1 is full, 0 is empty.
        public float comboTimeOut;

        public Player(GameplayUI ui, SlideAbility slideAbility, bool isAI)
        {
            this.ui = ui;
            this.slideAbility = slideAbility;
            this.isAI = isAI;
            slideAbility.p = this;
        }

        public void StartManual()
        {
            ability = slideAbility;
            slideAbility.slideState = SlideAbility.SlideState.PerformingManual;
            RefillComboTimeOut();
        }

        // One fixed step of the game: the current ability's update.
        public void FixedUpdatePlayer()
        {
            (ability as SlideAbility)?.FixedUpdateAbility();
        }

        public void RefillComboTimeOut()
        {
            comboTimeOut = 1f;
        }

        public bool IsComboing()
        {
            return comboTimeOut > 0f;
        }

        // The bar is hidden during a manual, else it shows the meter.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ScoreDisplayUpdate()
        {
            float fill = slideAbility.IsPerformingManual ? 0f : comboTimeOut;
            ui.comboTimeOutBar.fillAmount = fill;
            ui.comboTimeOutBackdrop.fillAmount = fill;
        }
    }
}
