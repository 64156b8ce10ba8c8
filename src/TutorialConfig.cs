/*
 * A tutorial step asset holding its dialog side, portrait face, text, optional choice buttons that
 * each point to a next step, a focus box and music. Whether a step was seen is stored in
 * PlayerPrefsEx under the asset name plus ".Seen", as 1 or 0.
 */
using System.Collections.Generic;
using TelreTro;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Tutorial")]
public class TutorialConfig : ScriptableObject
{
	public enum Type
	{
		Normal,
		RecomendBooks,
		RecomendBookResponse,
		StartSelectedStory,
		CloseAllPupups
	}

	public enum Side
	{
		Right,
		Left
	}

	public enum Face
	{
		Normal,
		Smile,
		Angry,
		Excited,
		Sad
	}

	[System.Serializable] public class ButtonData
	{
		public TutorialConfig	next		= null;
		public string			caption		= string.Empty;
	}

    [System.Serializable]
    public class FocuseBoxData
    {
        public bool active;
        public Vector2 center = Vector2.zero;
        public Vector2 size = Vector2.zero;

    }

	public int						id			= 0;	
	public Type						type		= Type.Normal;
	public Side						side		= Side.Right;
	public Face						face		= Face.Normal;
	public TutorialConfig			next		= null;
	public List<ButtonData>			buttons		= new List<ButtonData>();
    public FocuseBoxData focuseBox = new FocuseBoxData();

	[Multiline(10)] public string	text	= string.Empty;
    /// <summary>
    /// Runtime text shown by the dialog; TutorialModel fills it from text, sometimes formatted,
    /// before each display.
    /// </summary>
    public string Text { get; set; }
	public bool IsLeft	{ get { return side == Side.Left; } }
	public bool HasChoice { get { return buttons.Count > 0; } }

    public AudioClip music;

	public bool Seen
	{
		get { return PlayerPrefsEx.GetInt(name + ".Seen", 0) == 1; }
		set { PlayerPrefsEx.SetInt(name + ".Seen", value ? 1 : 0); }
	}
}
