/*
 * Holds the game's players in the order they were added and passes Reset, Input and Draw on to
 * each player in that order.
 */
using System.Collections;
using TalteLin.Halfling;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Input;
using TalteLin.Utilities;
using TalteLin.Utilities.Xml;

namespace TalteLin.Tetrik
{
  internal class PlayerManager
  {
    private Game game;

    private ArrayList players = new ArrayList();

    public PlayerManager(Game game)
    {
      this.game = game;
    }

    public void Reset()
    {
      foreach (Player player in players)
      {
        player.Reset();
      }
    }

    public void AddPlayer(Player p)
    {
      players.Add(p);
      // A newly added player is reset at once, so it starts in the same state the others reach
      // after Reset.
      p.Reset();
    }

    public void Input()
    {
      foreach (Player player in players)
      {
        player.Input();
      }
    }

    public void Draw()
    {
      foreach (Player player in players)
      {
        player.Draw();
      }
    }

  }

}
