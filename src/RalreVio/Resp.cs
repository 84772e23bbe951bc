/*
 * Declares the JSON data shapes the game exchanges: a generic result envelope, product, ranking,
 * coupon and user records, plus two helpers for arrays. Unity's JsonUtility only fills public
 * fields of [Serializable] classes, so every field here is public and its name is the JSON key.
 * JsonUtility cannot read or write a bare top-level array, so JsonHelper and RankHelper wrap the
 * array in an object under a fixed key. UserInfo also provides a copy constructor and a one-line
 * debug string.
 */
using System;
using UnityEngine;

namespace RalreVio
{
    /// <summary>
    /// Result envelope: data is held as a plain string, so any structured content in it needs a
    /// separate parse after this object is filled.
    /// </summary>
    [Serializable]
    public class Resp
    {
        public int state;       // 결과 코드
        public string message;  // 결과 내용
        public string remark;   // 비고
        public string data;
    }
	
	[Serializable]
	public class ProductInfo
	{
		public string ProductIdx;	//	상품 구분자
		public string ProductDesc;	//	상품 설명
		public string Explan;		//	설명 (다른 유저 표시용)
		public float Amount;		//	기본 지급 아이템 양
		public float AmountExtra;	//	보너스 지급 아이템 양
		public float TotalFee;		//	결제 금액
	}
	
	/// <summary>
	/// Rank and UpdateDate are kept as strings while Level, Stage and Att are ints, so sorting by
	/// Rank compares text rather than numbers.
	/// </summary>
	[Serializable]
	public class RankingInfo
	{
		public string	UserIdx;		//	유저 고유키
		public string	NickName;		//	닉네임
		public string	Rank;			//	순위
		public int		Level;			//	레벨
		public int		Stage;			//	스테이지
		public int		Att;			//	공격력
		public string	UpdateDate;		//	갱신일자
	}
	
		
	[Serializable]
	public class CouponInfo
	{
		public string Gold;
		public string Gem;
		public string HaveKnight;
	}
	
	/// <summary>
	/// Strings default to empty and arrays to null, so a freshly built instance never has null
	/// strings but may have null arrays.
	/// </summary>
	[Serializable]
	public class UserInfo
	{
		public string UserIdx = string.Empty;
		public string Email = string.Empty;
		public string NickName = string.Empty;
		public string Uuid = string.Empty;
		public string RegId = string.Empty;
		public int Level;
		public long Exp;
		public long Gold;
		public int Gem;
		public int RecentWave;
		public int[] HaveKnight = null;
		public int[] HaveKnightReserve = null;
		public string RegistDate = string.Empty;

		public long DeltaGold;
		public int DeltaGem;
		public int SetLevel;
		public long SetExp;
		public int SetRecentWave;
		public int[] DeltaHaveKnight = null;
		public int DailyCount;

		public int AchievementStage;
		public int AchievementLevel;
		public int TutorialStep;
		public int ShareReward;

		/// <summary>
		/// Deep copy: a null inInfo throws NullReferenceException. A null source string leaves the
		/// string.Empty default in place, and each int array gets a new array, so later edits to
		/// either object do not affect the other.
		/// </summary>
		public UserInfo(UserInfo inInfo)
		{
			if( null != inInfo.UserIdx )
			{
				this.UserIdx = string.Copy( inInfo.UserIdx );
			}
			if( null != inInfo.RegId )
			{
				this.RegId = string.Copy( inInfo.RegId );
			}
			if( null != inInfo.NickName )
			{
				this.NickName = string.Copy( inInfo.NickName );
			}
			if( null != inInfo.Email )
			{
				this.Email = string.Copy( inInfo.Email );
			}
			if( null != inInfo.Uuid )
			{
				this.Uuid = string.Copy( inInfo.Uuid );
			}
			this.Level = inInfo.Level;
			this.Exp = inInfo.Exp;
			this.Gold = inInfo.Gold;
			this.Gem = inInfo.Gem;
			this.RecentWave = inInfo.RecentWave;
			this.DailyCount = inInfo.DailyCount;
			this.TutorialStep = inInfo.TutorialStep;
			this.AchievementStage = inInfo.AchievementStage;
			this.AchievementLevel = inInfo.AchievementLevel;
			this.ShareReward = inInfo.ShareReward;

			// A null or zero-length source array leaves this field null. For example, a source
			// HaveKnight of {} copies as null, not as an empty array, so callers must null-check.
			if( null != inInfo.HaveKnight && inInfo.HaveKnight.Length > 0 )
			{
				this.HaveKnight = new int[inInfo.HaveKnight.Length];
				for( int i=0; i<this.HaveKnight.Length; ++i )
				{
					this.HaveKnight[i] = inInfo.HaveKnight[i];
				}
			}
			if( null != inInfo.HaveKnightReserve && inInfo.HaveKnightReserve.Length > 0 )
			{
				this.HaveKnightReserve = new int[inInfo.HaveKnightReserve.Length];
				for( int i=0; i<this.HaveKnightReserve.Length; ++i )
				{
					this.HaveKnightReserve[i] = inInfo.HaveKnightReserve[i];
				}
			}
			if( null != inInfo.RegistDate )
			{
				this.RegistDate = string.Copy( inInfo.RegistDate );
			}



			// The Delta and Set fields are copied as well, so the copy carries the same values as
			// the source in these fields too.
			this.DeltaGold = inInfo.DeltaGold;
			this.DeltaGem = inInfo.DeltaGem;
			this.SetLevel = inInfo.SetLevel;
			this.SetExp = inInfo.SetExp;
			this.SetRecentWave = inInfo.SetRecentWave;
			if( null != inInfo.DeltaHaveKnight && inInfo.DeltaHaveKnight.Length > 0 )
			{
				this.DeltaHaveKnight = new int[inInfo.DeltaHaveKnight.Length];
				for( int i=0; i<this.DeltaHaveKnight.Length; ++i )
				{
					this.DeltaHaveKnight[i] = inInfo.DeltaHaveKnight[i];
				}
			}
		}

		/// <summary>
		/// UserIdx, Email, NickName, Uuid, RegId, the Achievement fields and DeltaHaveKnight are
		/// left out. Every array element gets a trailing comma, so {3,5} prints "[HaveKnight -
		/// 3,5,]" and a null array prints "[HaveKnight - ]".
		/// </summary>
		public override string ToString()
		{
			string ret = "[Level - " + this.Level + "]";
			ret = ret + "[Exp - " + this.Exp + "]";
			ret = ret + "[Gold - " + this.Gold + "]";
			ret = ret + "[Gem - " + this.Gem + "]";
			ret = ret + "[Wave - " + this.RecentWave + "]";
			ret = ret + "[RegistDate - " + this.RegistDate + "]";
			ret = ret + "[DailyCount - " + this.DailyCount + "]";
			ret = ret + "[TutorialStep - " + this.TutorialStep + "]";

			ret = ret + "[DeltaGold - " + this.DeltaGold + "]";
			ret = ret + "[DeltaGem - " + this.DeltaGem + "]";
			ret = ret + "[SetExp - " + this.SetExp + "]";
			ret = ret + "[SetLevel - " + this.SetLevel + "]";
			ret = ret + "[SetRecentWave - " + this.SetRecentWave + "]";
			ret = ret + "[ShareReward - " + this.ShareReward + "]";
			ret = ret + "[HaveKnight - ";
			if( null != this.HaveKnight && this.HaveKnight.Length > 0 )
			{
				for( int i=0; i<this.HaveKnight.Length; ++i )
				{
					ret = ret + this.HaveKnight[i] + ",";
				}
			}
			ret = ret + "]";

			ret = ret + "[HaveKnightReserve - ";
			if( null != this.HaveKnightReserve && this.HaveKnightReserve.Length > 0 )
			{
				for( int i=0; i<this.HaveKnightReserve.Length; ++i )
				{
					ret = ret + this.HaveKnightReserve[i] + ",";
				}
			}
			ret = ret + "]";


			return ret;
		}
	}

	/// <summary>
	/// Reads and writes arrays as {"Items":[...]}. For example, ToJson(new[]{1,2}) yields
	/// {"Items":[1,2]}, and the JSON fed to FromJson must use that same outer key.
	/// </summary>
	public static class JsonHelper
	{
		public static T[] FromJson<T>(string json)
		{
			Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(json);
			return wrapper.Items;
		}

		public static string ToJson<T>(T[] array)
		{
			Wrapper<T> wrapper = new Wrapper<T>();
			wrapper.Items = array;
			return UnityEngine.JsonUtility.ToJson(wrapper);
		}

		public static string ToJson<T>(T[] array, bool prettyPrint)
		{
			Wrapper<T> wrapper = new Wrapper<T>();
			wrapper.Items = array;
			return UnityEngine.JsonUtility.ToJson(wrapper, prettyPrint);
		}

		/// <summary>
		/// The field name Items is the JSON key, so renaming it changes the wire format for every
		/// caller of this helper.
		/// </summary>
		[Serializable]
		private class Wrapper<T>
		{
			public T[] Items;
		}
	}

	/// <summary>
	/// Works the same as JsonHelper, but the outer key is "Ranking". For example, {"Ranking":[...]}
	/// parses into an array such as RankingInfo[].
	/// </summary>
	public static class RankHelper
	{
		public static T[] FromJson<T>(string json)
		{
			Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(json);
			return wrapper.Ranking;
		}

		public static string ToJson<T>(T[] array)
		{
			Wrapper<T> wrapper = new Wrapper<T>();
			wrapper.Ranking = array;
			return UnityEngine.JsonUtility.ToJson(wrapper);
		}

		public static string ToJson<T>(T[] array, bool prettyPrint)
		{
			Wrapper<T> wrapper = new Wrapper<T>();
			wrapper.Ranking = array;
			return UnityEngine.JsonUtility.ToJson(wrapper, prettyPrint);
		}

		[Serializable]
		private class Wrapper<T>
		{
			public T[] Ranking;
		}
	}
}
