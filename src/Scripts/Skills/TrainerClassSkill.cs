/*
 * Serializable data holder pairing a Skill with a Level and a Cost.
 */
using System;
using UnityEngine;

[Serializable]
public class TrainerClassSkill
{
	public int Level;
	public int Cost;
	public Skill Skill;
}
