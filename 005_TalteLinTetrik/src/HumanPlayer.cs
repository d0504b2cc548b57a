/*
 * Drives a player from an input device: each of the four queries overridden here (position change,
 * rotation change, spawn and release) is passed straight to the InputMethod given at construction,
 * so players differ only in the input method they hold.
 */
using System.Drawing;

using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Gui;
using TalteLin.Halfling.Input;
using TalteLin.Utilities;

namespace TalteLin.Tetrik
{
  internal class HumanPlayer : Player
  {
    private InputMethod inputMethod;
    
    public HumanPlayer(Game game, Color color, Team team, int initColumn, InputMethod inputMethod)
      : base(game, color, team, initColumn)
    {
      this.inputMethod = inputMethod;
    }

    protected override int getPositionChange()
    {
      return inputMethod.GetPositionChange();
    }

    protected override int getRotationChange()
    {
      return inputMethod.GetRotationChange();
    }

    protected override bool getSpawnPatch()
    {
      return inputMethod.GetSpawnPatch();
    }

    protected override bool getReleasePatch()
    {
      return inputMethod.GetReleasePatch();
    }

  }

}
