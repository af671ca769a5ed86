/*
 * Runs a three-phase sequence from IModule.Update: PreStep, PeriStep and PostStep each have Enter,
 * Update and Exit hooks for subclasses. An Update hook returning false keeps the module in that
 * phase until the next call; returning true exits and enters the next phase within the same call.
 */
using UnityEngine;

namespace Melvezo {
	public class StepModule : IModule {
		public StepModule.Step CurrentStep;

		public enum Step {
			Unregistered = 0, PreStep, PeriStep, PostStep
		}

		void IModule.Update() {
			// The first update after registration starts PreStep.
			if (CurrentStep == StepModule.Step.Unregistered) {
				CurrentStep = StepModule.Step.PreStep;
				PreStep_Enter ();
			}

			// With the default hooks all return true, so all three phases finish in a single
			// update.
			for (; ; ) {
				Step step = CurrentStep;
				switch (step) {
				case StepModule.Step.PreStep:
					if (!PreStep_Update ()) {
						return;
					}
					PreStep_Exit ();
					CurrentStep = StepModule.Step.PeriStep;
					PeriStep_Enter ();
					break;
				case StepModule.Step.PeriStep:
					if (!PeriStep_Update ()) {
						return;
					}
					PeriStep_Exit ();
					CurrentStep = StepModule.Step.PostStep;
					PostStep_Enter ();
					break;
				case StepModule.Step.PostStep:
					if (!PostStep_Update ()) {
						return;
					}
					PostStep_Exit ();
					// Resetting before unregistering means a re-registered module starts again at
					// PreStep.
					CurrentStep = StepModule.Step.Unregistered;
					GameSystem.UnregisterModule (this);
					return;
				}
			}
		}

		void IModule.FixedUpdate() {
		}

		void IModule.LastUpdate() {
		}

		public virtual void OnRegistered() {
		}
		public virtual void OnUnregistering() {
		}
		
		protected virtual void PreStep_Enter() {
		}
		protected virtual bool PreStep_Update() {
			return true;
		}
		protected virtual void PreStep_Exit() {
		}

		protected virtual void PeriStep_Enter() {
		}
		protected virtual bool PeriStep_Update() {
			return true;
		}
		protected virtual void PeriStep_Exit() {
		}

		protected virtual void PostStep_Enter() {
		}
		protected virtual bool PostStep_Update() {
			return true;
		}
		protected virtual void PostStep_Exit() {
		}
	}
}
