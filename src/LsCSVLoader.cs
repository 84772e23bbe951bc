/*
 * Parses CSV text into rows keyed by one column, using the header row to map column names to
 * indexes. LoadFromText fills the header map, the row map and the ordered key list. GetData then
 * finds a cell by row key and column name, and returns null when either is unknown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Text.RegularExpressions;

public class LsCSVLoader {
	
	protected List<string> listKeys = new List<string>();
	protected Dictionary<string,int> dicHeader = new Dictionary<string,int>();
	protected Dictionary<string,string[]> dicPageAll = new Dictionary<string, string[]>();

	/// <summary>
	/// Splits on each comma that has an even number of quotes after it up to the end, so commas
	/// inside quoted fields stay put: a,"b,c",d gives a, "b,c" and d.
	/// </summary>
	private static string SPLIT_RE = @",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))";
	private static string LINE_SPLIT_RE = @"\r\n|\n\r|\n|\r";
    private static char[] TRIM_CHARS = { '\"' };

    public List<string> GetKeyColumnList() {
    	return this.listKeys;
    }

	protected void Load( string path, int columnKey = 0) {

		TextAsset tTextAsset = (TextAsset)Resources.Load( path );
		LoadFromText(tTextAsset.text, columnKey);
	}

	protected void LoadFromText( string text, int columnKey = 0) {
		// 파싱.
		string[] tLines = Regex.Split (text, LINE_SPLIT_RE);

		// 키 데이터.
		string[] tOpts = Regex.Split (tLines [0], SPLIT_RE);

		// 구조체로 변환.
		for (int i = 0; i < tOpts.Length; i++) {
			dicHeader.Add(tOpts[i],i);
		}

		for (int i = 1; i < tLines.Length; i++) {

			string key = null;
			
			string[] tValues = Regex.Split (tLines [i], SPLIT_RE);
			string[] values = new string[tValues.Length];

			for (int j = 0; j < tValues.Length; j++) {
            	// 쌍따옴표 제거.
				values[j] = tValues[j].TrimStart(TRIM_CHARS).TrimEnd(TRIM_CHARS);
				// 특수문자 제거.
                values[j] = values[j].Replace( "\\", string.Empty);

                if( j == columnKey ) {
                	// The key comes from the raw field, before quotes and backslashes are stripped
                	// from the stored values.
                	key = tValues[j];
                }
            }
			// A row is skipped when its key is empty or missing, as for a blank trailing line or a
			// row shorter than columnKey. A repeated key makes Dictionary.Add throw.
			if( key != null && key.Length > 0 ) {
				this.dicPageAll.Add(key, values);
				this.listKeys.Add(key);
			}
		}
	}

	protected string GetData( string inKey, string inColumn ) {

		string tResult = null;

		if( dicPageAll.ContainsKey( inKey ) ) {

			int tColumnIndex = GetColumnIndexFromKeyString(inColumn);
	
			string[] tStringList = dicPageAll[inKey];

			if( tColumnIndex >= 0 && tColumnIndex < tStringList.Length )
				tResult = tStringList[tColumnIndex];
			else 
				tResult = null;

		} else {
			tResult = null;
		}

		return tResult;
	}

	private int GetColumnIndexFromKeyString( string inKey ) {
		if( dicHeader.ContainsKey(inKey) )
			return dicHeader[inKey];
		return -1;
	}
}
