/*
 * Loads every CharacterClass asset under Resources/Classes once, when Instance is first read, and
 * keeps them for lookup. BlankClass and BaseClasses are picked out of that list right after
 * loading. FindClass matches on each asset's Name field.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The character classes, loaded from Resources/Classes.
/// </summary>
public class ClassManager
{
    /// <summary>
    /// Created lazily by Instance, so the class assets are loaded only the first time anything asks
    /// for them.
    /// </summary>
    private static ClassManager s_instance;

    public static ClassManager Instance
    {
        get { return s_instance ?? (s_instance = new ClassManager()); }
    }

    public List<CharacterClass> Classes;
    public CharacterClass BlankClass;
    public List<CharacterClass> BaseClasses;

    private ClassManager()
    {
        Classes = Resources.LoadAll("Classes", typeof(CharacterClass)).Cast<CharacterClass>().ToList();
        // Null when no loaded class has the Name "Blank".
        BlankClass = FindClass("Blank");
        BaseClasses = Classes.FindAll(c => c.IsBaseClass);
    }

    public CharacterClass FindClass(string name)
    {
        // Returns the first class whose Name equals the argument, or null when none does.
        return Classes.Find(c => c.Name == name);
    }
}
