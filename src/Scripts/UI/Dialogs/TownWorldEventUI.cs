using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Town version of the world event UI, handles the special town options
/// </summary>
public class TownWorldEventUI : WorldEventUI
{
    /// <summary>
    /// The towns affected
    /// </summary>
    public List<Town> Towns;

    protected override void Start()
    {
        base.Start();
        Text = FixString(Text);
        Title = FixString(Title);
    }

    string FixString(string text)
    {
        // "{Town}" always takes the world's first town, not one from Towns.
        text = text.Replace("{Town}", Game.World.Towns.First().Name);
        for (int i = 0; i < Towns.Count; i++)
        {
            // Placeholders are 1-based: "{Town2}" becomes Towns[1].Name.
            text = text.Replace("{Town" + (i + 1) + "}", Towns[i].Name);
        }
        return text;
    }

    protected override string Formatter(HeaderColumn header, WorldEventChoice choice)
    {
        return FixString(base.Formatter(header, choice));
    }

    protected override void ChoiceMade(WorldEventChoice choice)
    {
        base.ChoiceMade(choice);
        Text = FixString(Text);
    }

    protected override void ApplyChoice(WorldEventChoice choice)
    {
        base.ApplyChoice(choice);

        // TownChoices must line up with EventType.Choices by position, so a choice's index picks
        // its town outcome.
        int i = System.Array.IndexOf(EventType.Choices, choice);
        TownWorldEventType townEvent = EventType as TownWorldEventType;
        TownEventChoice townChoice = townEvent.TownChoices[i];

        if (townChoice.Town != -1 && Towns[townChoice.Town] is CapturableTown)
        {
            CapturableTown town = Towns[townChoice.Town] as CapturableTown;
            town.AdjustAllianceDirect(townChoice.WinnerAlliance);
        }

        // Every capturable town except the winner gets the loser alliance; with Town = -1 that is
        // all of them.
        for (int j = 0; j < Towns.Count; j++)
        {
            if (townChoice.Town != j && Towns[j] is CapturableTown)
            {
                CapturableTown town = Towns[j] as CapturableTown;
                town.AdjustAllianceDirect(townChoice.LoserAlliance);
            }
        }
    }
}
