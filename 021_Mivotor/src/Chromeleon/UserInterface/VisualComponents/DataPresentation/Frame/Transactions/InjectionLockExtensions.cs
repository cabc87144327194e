/*
 * Lets a sequence lock, unlock or toggle the lock of its injections as extension calls; each call
 * builds a new InjectionLockHelper for that sequence and returns its bool result, so no helper
 * state carries over between calls.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions {
	public static class InjectionLockExtensions {

		public static bool LockInjections(this Data.ISequence sequence, IEnumerable<Data.IInjection> injections) {
			return new InjectionLockHelper(sequence).LockInjections(injections);
		}

		public static bool UnlockInjections(this Data.ISequence sequence, IEnumerable<Data.IInjection> injections) {
			return new InjectionLockHelper(sequence).UnlockInjections(injections);
		}

		public static bool ToggleSingleInjectionLocked(this Data.ISequence sequence, Data.IInjection injection) {
			return new InjectionLockHelper(sequence).ToggleSingleInjectionLocked(injection);
		}
	}
}
