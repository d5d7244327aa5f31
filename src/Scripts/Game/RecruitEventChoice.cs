/*
 * Two flags a recruit event keeps for each of its choices.
 */
using System;

[Serializable]
public class RecruitEventChoice
{
    public bool Recruit;
    public bool Volunteer;
}
