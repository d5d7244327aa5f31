/*
 * Draws one profile button per party slot in a two-column grid. The first click stores that slot
 * in m_selectedMember, and the second click swaps the two slots' members and clears the selection.
 * While a slot is held, the other slots are drawn darkened and empty ones read "Move". The Ok
 * button runs OnDone and destroys the dialog.
 */
using UnityEngine;

/// <summary>
/// Reorders the members of one party: click a hero, then the slot to swap with
/// </summary>
public class ArrangePartyUI : UIDialog
{
    public Rect BackgroundRect;
    public Vector2 PartyPos;

    public Party Party;

    /// <summary>
    /// -1 while no slot is held; otherwise the index of the slot clicked first.
    /// </summary>
    private int m_selectedMember = -1;

    private void OnGUI()
    {
        GameUI.Setup();

        GUI.Box(BackgroundRect, string.Empty);

        for (int i = 0; i < Party.NumMembers; i++)
        {
            Character c = i < Party.Members.Count ? Party.Members[i] as Character : null;
            // Two columns: slot 3 is column 1, row 1, so it sits one profile width plus padding
            // right of PartyPos and one profile height plus padding below it.
            float x = PartyPos.x + (i % 2) * (GameUI.ProfileWidth + GameUI.ProfilePadding);
            float y = PartyPos.y + (i / 2) * (GameUI.ProfileHeight + GameUI.ProfilePadding);

            GameUI.ProfileButtonMode mode = GameUI.ProfileButtonMode.Both;
            if (m_selectedMember != -1 && m_selectedMember != i)
            {
                if (c == null)
                    GameUI.EmptyHeroText = "Move";
                // The darkened slots are the possible swap targets; the held slot keeps mode Both.
                mode = GameUI.ProfileButtonMode.Normal | GameUI.ProfileButtonMode.Empty | GameUI.ProfileButtonMode.Darkened;
            }

            if (GameUI.DrawProfile(c, x, y, mode))
            {
                if (m_selectedMember == -1)
                {
                    // Clicking the held slot again reaches the swap with i equal to
                    // m_selectedMember, which changes nothing and only clears the selection.
                    m_selectedMember = i;
                }
                else
                {
                    Creature temp = Party.Members[i];
                    Party.Members[i] = Party.Members[m_selectedMember];
                    Party.Members[m_selectedMember] = temp;
                    m_selectedMember = -1;
                }
                // Return after a click so the rest of this pass isn't drawn with the changed order
                // or selection.
                return;
            }
        }

        if (GameUI.Button(
            BackgroundRect.x + (BackgroundRect.width - GameUI.ButtonWidth) / 2,
            BackgroundRect.yMax - GameUI.ButtonHeight - GameUI.ButtonSpacing,
            GameUI.OkButton))
        {
            if (OnDone != null)
                OnDone();
            Destroy(gameObject);
        }
    }
}
