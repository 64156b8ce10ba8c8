/*
 * Holds a signed-in user's profile: identity, token, role, invitation state, currencies, level,
 * subscription and owned chapter and shop data. Chapter progress is a list that the methods treat
 * as keyed by chapterId, and AddChapterProgress never adds a second entry for an id. Entries are
 * found by linear search, and ResetProgress and UpdateChapterProgress change only entries that
 * already exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ProfileData
{
	#region public_member

	public long									id								= 0;
	public string								nickName						= string.Empty;
	public string								token							= string.Empty;
	public Roles								roles							= Roles.Player;
	public string								invitationCode					= string.Empty;
	public bool									invitationCodeUsed				= false;
	public long									currentTime;
	public bool									connectToInstagram;
	public bool									connectToTelegram;
	public int[]								wallet							= new int[2]; // 0:Gem, 1:Key
	public int[]								levelInfo						= new int[2]; // 0:XP, 1:Level
	public int									dailyLoginRewardId				= 0;
	public bool									dailyLoginRewardReady			= false;
	public List<ChapterProgress>				chapterProgress					= new List<ChapterProgress>();
	public List<ShopItemData>					shopItems						= new List<ShopItemData>();
	public List<int>							chapterItems					= new List<int>();

	public bool									subscription					= false;
	public string								subscriptionSku					= string.Empty;
	public PurchaseProvider						subscriptionProvider;
	public string								subscriptionToken;
	#endregion public_member

	#region readonly

	/// <summary>
	/// XP and Level fall back to 0 when levelInfo is too short, while Gems and Keys index wallet
	/// directly and need at least two entries.
	/// </summary>
	public int									XP								=> levelInfo.Length > 0 ? levelInfo[0] : 0;
	public int									Level							=> levelInfo.Length > 1 ? levelInfo[1] : 0;
	public int									Gems							{ get => wallet[0]; set => wallet[0] = value; }
	public int									Keys							{ get => wallet[1]; set => wallet[1] = value; }
	public bool									IsSubscribed					{ get => subscription; }

	#endregion readonly

	#region interface

	public ChapterProgress GetChapterProgress( int chapterId )
	{
		// Returns null when no entry has this id.
		return chapterProgress.Find( x => x.chapterId == chapterId );
	}
	public void AddChapterProgress( int chapterId )
	{
		var p = chapterProgress.Find( x => x.chapterId == chapterId );
		if( p == null )
		{
			p = new ChapterProgress( chapterId );
			chapterProgress.Add( p );
		}
	}
	public void UpdateChapterProgress( ChapterProgress progress )
	{
		// An unknown id is ignored rather than added, so AddChapterProgress must come first.
		var p = chapterProgress.Find( x => x.chapterId == progress.chapterId );
		if( p == null ) return;
		p.CopyFrom( progress );
	}
	public bool IsChapterPurchased( int chapterId )
	{
		// A chapter counts as purchased exactly when it has a progress entry, so adding an entry
		// is what makes this true.
		return chapterProgress.Exists( x => x.chapterId == chapterId );
	}
	public void ResetProgress( int chapterId )
	{
		// Overwrites an existing entry with defaults and status ReOpen, keeping its id; does
		// nothing if the chapter has no entry.
		UpdateChapterProgress( new ChapterProgress( chapterId ) { status = ChapterProgress.Status.ReOpen } );
	}
	#endregion interface

	#region enum

	public enum Roles { Player = 1, Author = 2, Editor = 3, Admin = 4 }

	#endregion enum
}
