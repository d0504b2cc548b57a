namespace TalteLin.Halfling.Game {
	/// <summary>
	/// A unit managed by a <see cref="UnitManager"/>.
	/// </summary>
	public interface IUnit : IBspObject {
		/// <summary>
		/// Updates the unit for one logical frame.
		/// </summary>
		void Update();
		
		/// <summary>
		/// Draws the unit.
		/// </summary>
		void Draw();
	}
}
