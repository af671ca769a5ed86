/*
 * Base class with overridable Run and Cleanup hooks that do nothing by default.
 */
using UnityEngine;

namespace Melvezo {
	public abstract class ImmediateCodeBase {
		public virtual bool CancelChoresFromPreviousAssembly {
			get {
				return false;
			}
		}

		public virtual void Run() {
		}
		
		public virtual void Cleanup() {
		}
	}
}
