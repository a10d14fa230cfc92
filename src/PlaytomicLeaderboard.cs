/*
 * Backs up and restores the player's progress through Playtomic leaderboard rows keyed by the
 * Facebook user id. The data are best move counts per package, time-attack clear counts for the
 * trial packages, and owned non-consumable wallet items. The save methods write local records into
 * one delimited string in a score's fields, with zero points. The sync methods list the player's
 * row in the same table and merge it back, keeping the better value, and report through optional
 * callbacks. When FB.UserId is empty, nothing is sent or merged and no callback runs.
 */
using System.Collections.Generic;

using UnityEngine;

using PriveLio;
using static PriveLio.Context;
using Data;

using Playtomic;

    public class PlaytomicLeaderboard : SingletonMonoBehaviour<PlaytomicLeaderboard>
    {
        ////////////////////////////////////////////////////////////////////////////////////////////
        // Save
        ////////////////////////////////////////////////////////////////////////////////////////////

        public void SaveAllPackageLevelClearInfo()
        {
            Package[] packages = DataContainer<Data.Root>.Data.packageTables.packages;
            for (int i = 0; i < packages.Length; i++)
                SavePackageLevelClearInfo(packages[i]);
        }

        public void SavePackageLevelClearInfo(Package package)
        {
            if (string.IsNullOrEmpty(FB.UserId))
                return;
            if(null == package)
                return;
            if(PackageHelper.IsHeader(package))
                return;
            // A package with no cleared levels uploads nothing, so an existing remote row is left
            // alone.
            if(PackageHelper.ClearCount(package) == 0)
                return;

            string curLevelRecordBest = string.Empty;
            // One table per app and package, for example appID_packagename.
            string leaderboardTable   = BMPlatform.appID + "_" + package.name;
            int levelCount = PackageHelper.LevelCount(package);
            // Traced: 5 levels with bests 12, 9, 0, 0, 0 give "12,9,0,0,0,". At the first zero,
            // PadRight(3) becomes "0,0,0," and the loop stops. Bonus packages instead append "0,"
            // per level and keep going, since their later levels may be cleared. The string always
            // ends with a comma.
            for (int ic = 0; ic < levelCount; ic++)
            {
                if (package.levelTables.levels[ic].record.best > 0)
                    curLevelRecordBest += package.levelTables.levels[ic].record.best + ",";
                else
                {
                    if (package.name.Contains("bonus"))
                    {
                        curLevelRecordBest += "0,";
                    }
                    else
                    {
                        curLevelRecordBest += string.Empty.PadRight(levelCount - ic).Replace(" ", "0,");
                        break;
                    }
                }
            }

            PDictionary data = new PDictionary();
            {
                data.Add("moveCount", curLevelRecordBest);
            }
            PlayerScore player = new PlayerScore
            {
                playername = UnityEngine.PlayerPrefs.GetString("MyFacebookName", string.Empty),
                playerid = FB.UserId,
                points = 0,
                table = leaderboardTable,
                fields = data,
                allowduplicates = false,
            };
            // The response is ignored; a failed upload is not retried here.
            Playtomic.Leaderboards.Save(player, delegate(PResponse response) { if (response.success) {} });
        }

        public void SaveAllTrialPackageClearInfo()
        {
            if (string.IsNullOrEmpty(FB.UserId))
                return;

            Package[] packages = DataContainer<Data.Root>.Data.packageTables.trialPackages;
            string clearCount = string.Empty;

            // Format: "name:time=count," per time attack, with "/" after each package. For
            // example, a package t1 with counts 2 at 30 and 0 at 60 gives "t1:30=2,60=0,/".
            string leader_board_table   = BMPlatform.appID + "_timeattack";
            for (int i = 0; i < packages.Length; i++)
            {
                TimeAttack[] timeAttacks = packages[i].timeAttack;
                clearCount += packages[i].name + ":";
                
                for (int j = 0; j < timeAttacks.Length; j++)
                {
                    clearCount += timeAttacks[j].time + "=" + timeAttacks[j].record.count + ",";
                }
                clearCount += "/";
            }

			PDictionary data = new PDictionary();
			{
			    data.Add("clearCount", clearCount);
			}
            PlayerScore player = new PlayerScore
            {
                playername = UnityEngine.PlayerPrefs.GetString("MyFacebookName", string.Empty),
                playerid = FB.UserId,
                points = 0,
                table = leader_board_table,
                fields = data,
                allowduplicates = false,
            };
            Playtomic.Leaderboards.Save(player, delegate(PResponse response) { if (response.success) {} });
        }

        public void SavePurchasedInfo()
        {
            if (string.IsNullOrEmpty(FB.UserId))
                return;

			string items = string.Empty;
		    // Not prefixed with the app id, unlike the other tables.
		    string leader_board_table   = "purchase";
            List<InventoryItem> invenItems = Wallet.inventory;
			for(int i = 0; i < invenItems.Count; i++)
			{
				// Only non-consumable items with a nonzero count are listed.
				if(null == invenItems[i] || invenItems[i].count == 0)
					continue;
				if(invenItems[i].consumable)
				    continue;

				items += invenItems[i].id + ",";
			}
	
			// Nothing is saved when no item qualifies.
			if(items == string.Empty)
				return;

			PDictionary data = new PDictionary();
			{
				data.Add("item", items);
			}
            PlayerScore player = new PlayerScore
            {
                playername = UnityEngine.PlayerPrefs.GetString("MyFacebookName", string.Empty),
                playerid = FB.UserId,
                points = 0,
                table = leader_board_table,
                fields = data,
                allowduplicates = false,
            };
			Playtomic.Leaderboards.Save(player, delegate(PResponse response) { if(response.success){ } });
        }

        ////////////////////////////////////////////////////////////////////////////////////////////
        // Sync
        ////////////////////////////////////////////////////////////////////////////////////////////

        public void SyncAllPackageLevelClearInfo(System.Action<SYNC_MESSAGE, Package, bool> callback = null)
        {
            Package[] packages = DataContainer<Data.Root>.Data.packageTables.packages;
            int i, packageLength = packages.Length, synced = 0;
            // The last flag goes with the last answer to come back, whichever package it is for.
            int toSync = System.Array.FindAll(packages, package => !PackageHelper.IsHeader(package)).Length;
            for (i = 0; i < packageLength; i++)
            {
                if(PackageHelper.IsHeader(packages[i]))
                    continue;

                SyncPackageLevelClearInfo(i, packages[i], delegate(int _i, SYNC_MESSAGE sync, Package _package) { if (null != callback) callback(sync, _package, ++synced == toSync); });
            }
        }

        void SyncPackageLevelClearInfo(int index, Package package, System.Action<int, SYNC_MESSAGE, Package> callback = null)
        {
            // Invokes callback without a null check, so callers must pass a delegate, as
            // SyncAllPackageLevelClearInfo does.
            SyncPackageLevelClearInfo(package, delegate(SYNC_MESSAGE sync, Package _package) { callback(index, sync, _package); });
        }

        public void SyncPackageLevelClearInfo(Package package, System.Action<SYNC_MESSAGE, Package> callback=null)
        {
            if (string.IsNullOrEmpty(FB.UserId))
                return;
            string leader_board_table = BMPlatform.appID + "_" + package.name;
            PLeaderboardOptions options = new PLeaderboardOptions
			{
			    table  = leader_board_table,
			    playerid = FB.UserId,
			};
			// No row reports SUCCESS_NOTCHANGED. A row has its moveCount string merged, and a
			// failed request reports FAIL.
			Playtomic.Leaderboards.List(options, delegate(List<PlayerScore> scores, int numscores, PResponse response) 
                {
                    if (response.success)
                    {
                        if(scores.Count == 0)
                        {
                            if(null != callback)
                                callback(SYNC_MESSAGE.SUCCESS_NOTCHANGED, package);
                        }
                        else
                        {
                            SyncLevelClearInfo(package, scores[0].fields["moveCount"].ToString(), callback); 
                        }
                    }
                    else
                    {
                        if(null != callback)
                            callback(SYNC_MESSAGE.FAIL, package);
                    }
                });
        }

        private void SyncLevelClearInfo(Package package, string _allLevelRecordBest, System.Action<SYNC_MESSAGE, Package> callback = null)
        {
            string[] curLevelRecordBest = _allLevelRecordBest.Split(new char[]{','});
            LevelTables levelTable = package.levelTables;

            int toSave = 0;
            // The trailing comma leaves an empty last element, hence Length - 1. For example,
            // "12,9,0," splits to four parts and three levels are read.
            for(int i = 0, count = Mathf.Min(levelTable.levels.Length, curLevelRecordBest.Length - 1); i < count; i++)
            {
                int last_score = System.Convert.ToInt32(curLevelRecordBest[i]);
                if (last_score == 0 && levelTable.levels[i].record.best == 0)
                    continue;

                // Fewer moves is better. A remote value is taken when the local best is 0, or when
                // the remote value is positive and smaller. Traced: local 15, remote 12 stores 12
                // and unlocks the next level.
                if (levelTable.levels[i].record.best == 0 || (last_score > 0 && last_score < levelTable.levels[i].record.best))
                {
                    levelTable.levels[i].record.best = last_score;
                    levelTable.levels[i].SaveContext();

                    if(i + 1 < package.levelTables.levels.Length)
                    {
                        levelTable.levels[i + 1].record.locked = false;
                        levelTable.levels[i + 1].SaveContext();
                    }
                    toSave++;
                }
            }

            // Runs whether or not anything changed, so a package that is already perfect gets its
            // objective flag set.
            if (PackageHelper.IsPerfect(package) && !package.record.isShowObjective)
            {
                package.record.isShowObjective = true;
                package.SaveContext();
            }

            if (toSave > 0)
            {
                // Statistics are recomputed only when at least one level record changed.
                Data.PackageExtentions.SyncStatistics(package);

                if (null != callback)
                    callback(SYNC_MESSAGE.SUCCESS_CHANGED, package);
            }
            else
            {
                if(null != callback)
                    callback(SYNC_MESSAGE.SUCCESS_NOTCHANGED, package);
            }
        }

        public void SyncAllTrialPackageClearInfo(System.Action<bool> callback = null)
        {
            if (string.IsNullOrEmpty(FB.UserId))
                return;

            string leader_board_table = BMPlatform.appID + "_timeattack";
            PLeaderboardOptions options = new PLeaderboardOptions
            {
                table  = leader_board_table,
                playerid = FB.UserId,
            };
            Playtomic.Leaderboards.List(options, delegate(List<PlayerScore> scores, int numscores, PResponse response) 
                {
                    if (response.success)
                    {
                        if(scores.Count > 0)
                        {
                            string clearCount = scores[0].fields["clearCount"].ToString();
                            string[] packageClearCount = clearCount.Split(new char[]{'/'});
                            // The trailing "/" leaves an empty last element, which is skipped.
                            for(int i = 0; i < packageClearCount.Length - 1; i++)
                            {
                                SyncTrialPackageClearInfo(packageClearCount[i]);
                            }
                        }

                        // Reports true even when the player has no row.
                        if(null != callback)
                            callback(true);
                    }
                    else
                    {
                        if(null != callback)
                            callback(false);
                    }
                });
        }

        private void SyncTrialPackageClearInfo(string trialPackageClearInfo)
        {
            // Expects "name:time=count,time=count," as written by SaveAllTrialPackageClearInfo.
            string packageName = trialPackageClearInfo.Split(new char[]{':'})[0];
            string[] timeAttackClearInfo = trialPackageClearInfo.Split(new char[]{':'})[1].Split(new char[]{','});

            Package package = DataContainer<Data.Root>.Data.packageTables.GetTrialPackageByName(packageName);
            // A trial package unknown to this build is ignored.
            if(null == package)
                return;

            TimeAttack[] timeAttack = package.timeAttack;
            Dictionary<string, int> timeDics = new Dictionary<string, int>();

            for(int i = 0; i < timeAttackClearInfo.Length - 1; i++)
            {
                timeDics.Add(timeAttackClearInfo[i].Split(new char[]{'='})[0], System.Convert.ToInt32(timeAttackClearInfo[i].Split(new char[]{'='})[1]));
            }

            for(int i = 0; i < timeAttack.Length; i++)
            {
                if(!timeDics.ContainsKey(timeAttack[i].time.ToString()))
                    continue;
                if(timeAttack[i].record.count == -1 && timeDics[timeAttack[i].time.ToString()] == -1)
                    continue;

                // Only raises local counts. Traced: local 2 and remote 5 store 5, while local 5
                // and remote 2 keep 5.
                if(timeAttack[i].record.count < timeDics[timeAttack[i].time.ToString()])
                {
                    timeAttack[i].record.count = timeDics[timeAttack[i].time.ToString()];
                    timeAttack[i].SaveContext();
                }
            }
        }

        public void SyncPurchasedInfo(System.Action<bool> callback = null)
        {
            if (string.IsNullOrEmpty(FB.UserId))
                return;

		    string leader_board_table   = "purchase";
			PLeaderboardOptions options = new PLeaderboardOptions
			{
				table  = leader_board_table,
				playerid = FB.UserId,
			};

			Playtomic.Leaderboards.List(options, delegate(List<PlayerScore> scores, int numscores, PResponse response) 
             {
                 if (response.success)
                 {
					 if(scores.Count > 0)
					 {
						string items = scores[0].fields["item"].ToString();
						string[] item = items.Split(new char[]{','});

						// The trailing comma leaves an empty last element, which is skipped.
						for(int i = 0; i < item.Length - 1; i++)
						{
							InventoryItem _item = Wallet.Get(item[i]);
							// Only items that are missing or at zero are granted, at one each, and
							// the wallet is saved after each grant.
							if(null == _item || _item.count == 0)
							{
								Wallet.Gain(item[i], 1, "FB.Sync");
								Wallet.Save();
							}
						}
					 }
					

					if(null != callback)
						callback(true);
                 }
                 else
                 {
					if(null != callback)
						callback(false);

                 }
             });
        }
    }
