namespace TalteLin.Halfling.Input {
	/// <summary>State of keyboard input.</summary>
	public abstract class Keyboard {
		/// <summary>Collects input from the keyboard.</summary>
		public abstract void Poll();

		#region KeyDown
		/// <summary>Checks if the key is down.</summary>
		public bool KeyDown(Key key) { return KeysDown(key); }

		/// <summary>Checks if all the keys are down.</summary>
		public abstract bool KeysDown(params Key[] keys);
		#endregion
		#region KeyWasDown
		/// <summary>Checks if the key was down.</summary>
		public bool KeyWasDown(Key key) { return KeysWereDown(key); }

		/// <summary>Checks if all the keys were down.</summary>
		public abstract bool KeysWereDown(params Key[] keys);
		#endregion
		#region KeyPressed
		/// <summary>Checks if the key was pressed.</summary>
		public bool KeyPressed(Key key) { return KeysPressed(key); }

		/// <summary>Checks if all the keys were pressed.</summary>
		public abstract bool KeysPressed(params Key[] keys);
		#endregion
		#region KeyReleased
		/// <summary>Checks if the key was released.</summary>
		public bool KeyReleased(Key key) { return KeysReleased(key); }

		/// <summary>Checks if all the keys were released.</summary>
		public abstract bool KeysReleased(params Key[] keys);
		#endregion

		/// <summary>Returns an array of the keys that are down.</summary>
		public abstract Key[] KeyDownSet { get; }
		/// <summary>Returns an array of the keys that were down.</summary>
		public abstract Key[] KeyWasDownSet { get; }

		/// <summary>Text displaying the current state of the keyboard.</summary>
		public abstract string DebugText { get; }
	}
}
