/*
 * Loads space-weather data from fixed files under the project's data folder into the three shown
 * graph and alert objects, and parses single GOES X-ray lines on request. ReadFilePE and
 * ReadFileAlpha clear their target lists, add one timestamp and one value per channel for each
 * kept CSV row, and pad time gaps with filler samples. ReadFileAL fills the geomagnetic values
 * from the tail of a text file, and the solar and radio values with random numbers. The readers
 * are coroutines that yield between lines. ReadFileOnline runs a blocking connectivity probe
 * before starting a download into textfile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class DataProcessor : MonoBehaviour
{
	[NonSerialized]
	public WWW textfile;
	public PEGraph peg;
	public AlphaGraph ag;
	public AlertLevels al;
	[NonSerialized]
	public int totalBlankPoints;
	/// <summary>
	/// Yielded before each line is read, so a reading coroutine resumes on a later frame instead of
	/// blocking.
	/// </summary>
	WaitForSeconds Wait = new WaitForSeconds(0.00001f);
	TimeSpan oneHour = new TimeSpan(1,0,0);
	TimeSpan thirtySeconds = new TimeSpan(0, 0, 30);
	/// <summary>
	/// Expected PE sample spacing; fiveMinutes below plays the same role for the alpha data.
	/// </summary>
	TimeSpan twoMinutes = new TimeSpan(0, 2, 0);
	TimeSpan fiveMinutes = new TimeSpan(0, 5, 0);

	void Start()
	{
	}

	
	public bool InternetConnection()
	{
		try
		{
			// Blocks the caller until the request opens or fails; any exception, including a
			// timeout, returns false.
			using (WebClient webClient = new WebClient())
			{
				using (webClient.OpenRead("http://clients3.google.com/generate_204"))
				{
					return true;
				}
			}
		}
		catch
		{
			return false;
		}
	}

	public IEnumerator ReadFilePE()
	{
		peg.PE_UTCFull.Clear();
		for (int i = 0; i < 10; i++)
		{
			peg.peFullLists[i].Clear();
		}
		using (StreamReader reader = new StreamReader(Application.dataPath + "/Resources/_DataFiles/SpaceWeatherCSVs/ace_epam_32s-pt2.csv"))
		{
			int lineNum = 0;
			while (!reader.EndOfStream)
			{
				yield return Wait;
				string line = reader.ReadLine();
				string[] values = line.Split(',');
				// Rows 0 and 3 are skipped; every other row needs a timestamp plus 10 fields, and
				// blank fields become 0.
				if (lineNum != 0 && lineNum != 3)
				{
					for (int i = 1; i < 11; i++)
					{ 
						if (values[i] == string.Empty)
						{
							values[i] = "0";
						}
					}
					peg.PE_UTCFull.Add(MakeDateTime(values[0]));
					for (int i = 0; i < 10; i++)
					{
						peg.peFullLists[i].Add(double.Parse(values[i+1]));
					}
				}
				// Runs after every row, skipped ones included, once at least four timestamps
				// exist, comparing the last two.
				if (peg.PE_UTCFull.Count() > 3)
				{
					var lastTime = peg.PE_UTCFull[peg.PE_UTCFull.Count() - 1];
					var secondLastTime = peg.PE_UTCFull[peg.PE_UTCFull.Count() - 2];
					var timeDifference = lastTime.Subtract(secondLastTime);
					if (timeDifference > twoMinutes)
					{
						// Example: samples at 10:00:00 and 10:07:00 differ by 7 minutes, numToAdd
						// is 3, and fillers go in at 10:02 and 10:04.
						int numToAdd = (int)(timeDifference.Ticks / twoMinutes.Ticks);
						// Starts at 1 so the earlier sample is not duplicated; fillers go in before
						// the late sample.
						for (int j = 1; j < numToAdd; j++ )
						{
							peg.PE_UTCFull.Insert(peg.PE_UTCFull.Count - 1, secondLastTime.AddSeconds(twoMinutes.TotalSeconds * j));
							totalBlankPoints += 1;
							for (int k = 0; k < 10; k++)
							{
								// Copies the entry just before the late sample, so every filler
								// repeats the earlier reading.
								peg.peFullLists[k].Insert(peg.peFullLists[k].Count - 1, peg.peFullLists[k][peg.peFullLists[k].Count - 2]);
							}

						}
					}
					
				}
				lineNum++;

			}
		}
	}

	public IEnumerator ReadFileAlpha()
	{
		ag.alphaUTCFull.Clear();
		for (int i = 0; i < 6; i++)
		{
			ag.alphaFullLists[i].Clear();
		}
		using (StreamReader alphaReader = new StreamReader(Application.dataPath + "/Resources/_DataFiles/SpaceWeatherCSVs/goes15_alphas_5m-pt2.csv"))
		{
			int lineNum = 0;
			while (!alphaReader.EndOfStream)
			{
				yield return Wait;
				string line = alphaReader.ReadLine();
				string[] values = line.Split(',');
				// Same layout as the PE file but with 6 value fields per kept row.
				if (lineNum != 0 && lineNum != 3)
				{
					for (int i = 1; i < 7; i++)
					{
						if (values[i] == string.Empty)
						{
							values[i] = "0";
						}
					}
					ag.alphaUTCFull.Add(MakeDateTime(values[0]));
					for (int i = 0; i < 6; i++)
					{
						ag.alphaFullLists[i].Add(double.Parse(values[i + 1]));
					}
				}
				lineNum++;

			}
		}
		using (StreamReader highEnergyReader = new StreamReader(Application.dataPath + "/Resources/_DataFiles/SpaceWeatherCSVs/goes15_high_energy_alphas_5m-pt2.csv"))
		{
			for(int i=6; i < 8; i++)
			{
				ag.alphaFullLists[i].Clear();
			}
			int lineNum = 0;
			while (!highEnergyReader.EndOfStream)
			{
				string line = highEnergyReader.ReadLine();
				string[] values = line.Split(',');
				// Only row 0 is skipped here; columns 1 and 2 of each later row become channels 6
				// and 7, and they line up with the first file's timestamps row by row.
				if (lineNum != 0)
				{
					for (int i = 1; i < 3; i++)
					{
						if (values[i] == string.Empty)
						{
							values[i] = "0";
						}
					}
					for (int i = 6; i < 8; i++)
					{
						ag.alphaFullLists[i].Add(double.Parse(values[i-5]));
					}
				}
				// The gap check runs against times loaded from the first file, once this file has
				// given a row for each of them, and fills all 8 channels with zero rather than
				// repeating values; fillers go in before the late sample.
				if (ag.alphaUTCFull.Count() > 3 && ag.alphaFullLists[6].Count == ag.alphaUTCFull.Count)
				{
					var lastTime = ag.alphaUTCFull[ag.alphaUTCFull.Count() - 1];
					var secondLastTime = ag.alphaUTCFull[ag.alphaUTCFull.Count() - 2];
					var timeDifference = lastTime.Subtract(secondLastTime);
					if (timeDifference > fiveMinutes)
					{
						// Example: a 17-minute gap gives numToAdd 3, so two zero rows go in, 5 and
						// 10 minutes after the earlier time.
						int numToAdd = (int)(timeDifference.Ticks / fiveMinutes.Ticks);
						for (int j = 1; j < numToAdd; j++)
						{
							ag.alphaUTCFull.Insert(ag.alphaUTCFull.Count - 1, secondLastTime.AddSeconds(fiveMinutes.TotalSeconds * j));
							for (int k = 0; k < 8; k++)
							{
								ag.alphaFullLists[k].Insert(ag.alphaFullLists[k].Count - 1, 0);
							}

						}
					}

				}
				lineNum++;

			}
		}
	}

	public void ReadFileOnline(string theURL)
	{
		if (InternetConnection() == true)
		{
			// Only starts the request; callers must wait for textfile to finish before reading it.
			textfile = new WWW(theURL);
		}
		else
		{
			Debug.Log("no internet connection");
		}
	}

	public IEnumerator ReadFileAL()
	{
		string[] lines = new string[29];
		using (StreamReader reader = new StreamReader(Application.dataPath + "/Resources/_DataFiles/SpaceWeatherCSVs/daily-geomagnetic-indices_08_Mar.txt"))
		{
			int lineNum = 0;
			while (!reader.EndOfStream)
			{
				yield return Wait;
				string line = reader.ReadLine();
				if (lineNum > 11 && lineNum < 41)
				{
					lines[lineNum-12] = line;
				}
				lineNum++;
			}
		}
		int currentIndex = 0;
		for (int i = 26; i < 29; i++)
		{
			// The last three kept lines each give their final 8 fields, 24 values in all.
			string[] values = lines[i].Split(new char[] { ' ', '\t' }, 
					StringSplitOptions.RemoveEmptyEntries);
			for (int j = 0; j < 8; j++)
			{
				// Scales a 0 to 9 index into the range 1 to 0, so 3 becomes about 0.667 and 9
				// becomes 0.
				al.geoTimeValues[currentIndex] = 1f - (float.Parse(values[values.Count() - 8 + j]) / 9f);
				currentIndex++;
			}
		}

		int numLines = 24;
		for (int i = 0; i < numLines; i++)
		{
			al.solarTimeValues[i] = UnityEngine.Random.Range(0f, 1f);
		}
		for (int i = 0; i < 24; i++)
		{
			al.radioTimeValues[i] = UnityEngine.Random.Range(0f, 1f);
		}
	}

	/// <summary>
	/// Reads fixed positions such as "2017-03-08 12:34:56" without checking the separators; a
	/// shorter string or a non-digit throws.
	/// </summary>
	DateTime MakeDateTime(string dateTimeString)
	{
		int year = int.Parse(dateTimeString.Substring(0, 4));
		int month = int.Parse(dateTimeString.Substring(5, 2));
		int day = int.Parse(dateTimeString.Substring(8, 2));
		int hour = int.Parse(dateTimeString.Substring(11, 2));
		int minute = int.Parse(dateTimeString.Substring(14, 2));
		int second = int.Parse(dateTimeString.Substring(17, 2));
		return new DateTime(year, month, day, hour, minute, second);
	}

	/// <summary>
	/// One line of the GOES X-ray 1-minute list: year month day hhmm MJD seconds short long.
	/// A missing reading stays -1.00e+05, the value Graph skips.
	/// </summary>
	public void ProcessXrayData(string line, out DateTime utc, out double shortX, out double longX)
	{
		string[] values = line.Split(new char[] { ' ', '\t', '\r' },
				StringSplitOptions.RemoveEmptyEntries);
		// A value such as 1435 gives hour 14 and minute 35.
		int hhmm = int.Parse(values[3]);
		utc = new DateTime(int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]),
				hhmm / 100, hhmm % 100, 0, DateTimeKind.Utc);
		shortX = double.Parse(values[6], System.Globalization.CultureInfo.InvariantCulture);
		longX = double.Parse(values[7], System.Globalization.CultureInfo.InvariantCulture);
	}
}
