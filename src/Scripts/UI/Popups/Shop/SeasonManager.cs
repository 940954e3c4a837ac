using UnityEngine;
using System;
using System.Collections.Generic;

public class SeasonManager : MonoBehaviour
{
	public static SeasonManager Instance { get; private set; }
	
	[Serializable]
	public class Season
	{
		public string seasonId;
		public int startMonth;
		public int startDay;
		public int endMonth;
		public int endDay;
	}
	
	public List<Season> seasons;
	
	void Awake()
	{
		Instance = this;
	}
	
	public string GetLocalizedSeasonName(string seasonId)
	{
		return Language.Get("SEASON_" + seasonId.ToUpper());
	}
	
	//A season runs from its start day to its end day each year, and may run over the new year
	public bool IsSeasonActive(string seasonId)
	{
		Season season = seasons.Find(s => s.seasonId == seasonId);
		int today = DateTime.Now.Month * 100 + DateTime.Now.Day;
		int start = season.startMonth * 100 + season.startDay;
		int end = season.endMonth * 100 + season.endDay;
		return start <= end ? today >= start && today <= end : today >= start || today <= end;
	}
}
