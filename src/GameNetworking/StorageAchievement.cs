/*
 * Keeps an on-device file of achievement progress, named from the default user id, splitting each
 * achievement into steps the service has accepted and steps still waiting to be sent. UpdateStatus
 * records each outcome, MergeAchievements raises local progress to the service's figures, and
 * SendPendingAchievements replays unsent steps through Achievement.Instance. Load sets the save
 * path that Save needs, so until Load runs Save writes nothing. Records are created on first
 * lookup by id, and the file carries a device hash and a checksum that Load checks before using
 * its contents.
 */
namespace GameNetworking {
    
    
    using System;
    using System.IO;
    using System.Collections.Generic;
    using UnityEngine;
    
    
    public class StorageAchievement {
        
        /// <summary>
        /// Set by Load and emptied by Reset; while empty, Save writes nothing.
        /// </summary>
        private string savefile;
        
        private List<StoredAchievement> achievements = new List<StoredAchievement>();
        
        public StorageAchievement() {
        }
        
        /// <summary>
        /// Maps a percentage onto 100000 steps: 42.5 percent becomes 42500 steps of 100000, and 100
        /// percent becomes all 100000.
        /// </summary>
        public void UpdateStatus(string achievementId, double percent, bool sentStatus) {
            this.UpdateStatus(achievementId, Mathf.RoundToInt((float)(percent * 1000)), 100000, sentStatus);
        }
        
        /// <summary>
        /// Adds steps to the sent or the unsent count and sets totalSteps to ofTotal. The unsent
        /// count is clamped to what is left after sent steps, so an unsent update cannot push the
        /// two past ofTotal: with 3 sent, 2 unsent and ofTotal 7, five more unsent steps give
        /// min(7, 4) = 4. The file is rewritten only when a field changed.
        /// </summary>
        public void UpdateStatus(string achievementId, int steps, int ofTotal, bool sentStatus) {
            StoredAchievement achievement = this.GetAchievement(achievementId);
            StoredAchievement before = achievement.Clone();
            if (sentStatus) {
                achievement.sentSteps = Mathf.Clamp(steps + achievement.sentSteps, 0, ofTotal);
            }
            else {
                achievement.notSentSteps = Mathf.Clamp(achievement.notSentSteps + steps, 0, ofTotal - achievement.sentSteps);
            }
            achievement.totalSteps = ofTotal;
            if (achievement != before) {
                this.Save();
            }
            Debug.Log("Updated achievement " 
                                + achievement.id 
                                + ", steps not sent: " 
                                + achievement.notSentSteps 
                                + ",  sent steps: " 
                                + achievement.sentSteps 
                                + ", total steps to complete: " 
                                + achievement.totalSteps 
                                + ".   Changed: " + (achievement != before));
        }
        
        /// <summary>
        /// Only achievements already stored locally are updated; service ids with no local record
        /// are ignored, as is a null array. A record moves up only when the service's percentage
        /// beats its own sent percentage, and the file is saved once at the end if anything moved.
        /// </summary>
        public void MergeAchievements(UnityEngine.SocialPlatforms.IAchievement[] achs) {
            if (achs != null) {
                bool changed = false;
                foreach (UnityEngine.SocialPlatforms.IAchievement achievement in achs) {
                    foreach (StoredAchievement storedAchievement in this.achievements) {
                        if (achievement.id.Equals(storedAchievement.id) && achievement.percentCompleted > storedAchievement.GetCompletedPercent()) {
                            storedAchievement.SetPercentCompleted(achievement.percentCompleted);
                            changed = true;
                        }
                    }
                }
                if (changed) {
                    this.Save();
                }
            }
        }
        
        /// <summary>
        /// Works on an array snapshot of pending records. Each record's unsent count is zeroed
        /// before ReportProgress is called with that count, so the record stops being pending;
        /// nothing is saved here.
        /// </summary>
        public void SendPendingAchievements() {
            StoredAchievement[] pendingAchievements = this.GetPendingAchievements();
            foreach (StoredAchievement achievement in pendingAchievements) {
                int notSentSteps = achievement.notSentSteps;
                achievement.notSentSteps = 0;
                Achievement.Instance.ReportProgress(achievement.id, notSentSteps, achievement.totalSteps);
            }
        }

        private StoredAchievement[] GetPendingAchievements() {
            List<StoredAchievement> list = new List<StoredAchievement>();
            for (int i = 0; i < this.achievements.Count; i++) {
                if (this.achievements[i].IsPending()) {
                    list.Add(achievements[i]);
                }
            }
            return list.ToArray();
        }
        
        public void Reset() {
            this.savefile = string.Empty;
            this.achievements = new List<StoredAchievement>();
            File.Delete(this.GetSaveFilePath());
        }
        
        /// <summary>
        /// Does not return null: an unknown id gets a new record with 0 sent, 0 unsent and
        /// totalSteps 100, added to the list but not saved.
        /// </summary>
        public StoredAchievement GetAchievement(string id) {
            for (int i = 0; i < achievements.Count; i++) {
                if (achievements[i].id == id) {
                    return achievements[i];
                }
            }
            StoredAchievement item = new StoredAchievement();
            item.id = id;
            achievements.Add(item);
            return item;
        }
        
        /// <summary>
        /// Layout: an int32 device hash, the checksum string, then for each record its id, unsent,
        /// sent and total steps in that order, which Load reads back in the same order.
        /// </summary>
        public void Save() {
            if (this.achievements.Count > 0 
                        && !string.IsNullOrEmpty(this.savefile)) {
                MemoryStream memoryStream = new MemoryStream();
                BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
                binaryWriter.Write(this.GetUniqueHash());
                binaryWriter.Write(CommonApp.Md5Sum(this.GetSum(this.achievements).ToString()));
                for (int i = 0; i < this.achievements.Count; i++) {
                    binaryWriter.Write(this.achievements[i].id);
                    binaryWriter.Write(this.achievements[i].notSentSteps);
                    binaryWriter.Write(this.achievements[i].sentSteps);
                    binaryWriter.Write(this.achievements[i].totalSteps);
                }
                File.WriteAllBytes(this.savefile, memoryStream.ToArray());
            }
        }
        
        /// <summary>
        /// Runs only while the list is empty, so it cannot overwrite progress already in memory. A
        /// file with another device hash yields no records, and a record cut short before its total
        /// steps is dropped.
        /// </summary>
        public void Load() {
            if (this.achievements.Count == 0) {
                List<StoredAchievement> list = new List<StoredAchievement>();
                this.savefile = this.GetSaveFilePath();
                string storedSum = string.Empty;
                if (File.Exists(this.savefile)) {
                    BinaryReader binaryReader = new BinaryReader(new MemoryStream(File.ReadAllBytes(this.savefile)));
                    int storedHash = binaryReader.ReadInt32();
                    storedSum = binaryReader.ReadString();
                    if (storedHash == this.GetUniqueHash()) {
                        while (!this.FinishedReading(binaryReader)) {
                            StoredAchievement storedAchievement = new StoredAchievement();
                            bool complete = false;
                            storedAchievement.id = binaryReader.ReadString();
                            if (!this.FinishedReading(binaryReader)) {
                                storedAchievement.notSentSteps = binaryReader.ReadInt32();
                            }
                            if (!this.FinishedReading(binaryReader)) {
                                storedAchievement.sentSteps = binaryReader.ReadInt32();
                            }
                            if (!this.FinishedReading(binaryReader)) {
                                storedAchievement.totalSteps = binaryReader.ReadInt32();
                                complete = true;
                            }
                            if (complete) {
                                list.Add(storedAchievement);
                            }
                        }
                    }
                }
                // The records read are adopted only if the stored checksum matches one recomputed
                // from them; otherwise the list is cleared.
                if (storedSum.Equals(CommonApp.Md5Sum(this.GetSum(list).ToString()))) {
                    this.achievements = list;
                }
                else {
                    this.achievements.Clear();
                }
            }
        }
        
        private bool FinishedReading(BinaryReader r) {
            return r.BaseStream.Position >= r.BaseStream.Length;
        }
        
        private int GetUniqueHash() {
            return SystemInfo.deviceUniqueIdentifier.GetHashCode();
        }
        
        private string GetDefaultFileName() {
            return "data04568" + GameNetwork.Instance.GetDefaultUserId().GetHashCode();
        }
        
        private string GetSaveFilePath() {
            return Application.persistentDataPath + "/" + this.GetDefaultFileName();
        }
        
        /// <summary>
        /// Running sum of unsent plus sent steps, doubled after each record that is not pending:
        /// records (unsent 2, sent 3) then (0, 5) give 5, then 10 doubled to 20.
        /// </summary>
        private int GetSum(List<StoredAchievement> achs) {
            int sum = 0;
            for (int i = 0; i < achs.Count; i++) {
                sum = sum + achs[i].notSentSteps;
                sum = sum + achs[i].sentSteps;
                sum = sum * (achs[i].IsPending() ? 1 : 2);
            }
            return sum;
        }
        
        public class StoredAchievement {

            public string id = string.Empty;
            
            public int sentSteps = 0;
            
            public int notSentSteps = 0;
            
            public int totalSteps = 100;
            
            public StoredAchievement() {
            }
            
            /// <summary>
            /// Counts only sent steps: 3 sent of 7 gives about 42.86.
            /// </summary>
            public double GetCompletedPercent() {
                return (double)this.sentSteps / this.totalSteps * 100;
            }
            
            public bool IsPending() {
                return this.notSentSteps > 0;
            }
            
            public bool IsCompleted() {
                return this.sentSteps + this.notSentSteps >= this.totalSteps;
            }
            
            /// <summary>
            /// Rewrites sentSteps from a percentage, takes any rise out of the unsent count and
            /// clamps it to what is left: with total 7, 2 sent and 3 unsent, 100 percent gives 7
            /// sent and 3 - 5 = -2 unsent, clamped to 0.
            /// </summary>
            public void SetPercentCompleted(double percent) {
                int previousSentSteps = this.sentSteps;
                this.sentSteps = Mathf.RoundToInt((float)(percent * this.totalSteps / 100));
                if (previousSentSteps < this.sentSteps) {
                    this.notSentSteps = this.notSentSteps - (this.sentSteps - previousSentSteps);
                }
                this.notSentSteps = Mathf.Clamp(this.notSentSteps, 0, this.totalSteps - this.sentSteps);
            }
            
            public StoredAchievement Clone() {
                StoredAchievement storedAchievement = new StoredAchievement();
                storedAchievement.id = this.id;
                storedAchievement.sentSteps = this.sentSteps;
                storedAchievement.notSentSteps = this.notSentSteps;
                storedAchievement.totalSteps = this.totalSteps;
                return storedAchievement;
            }
            
            /// <summary>
            /// Compares every field; both operands are dereferenced, so neither may be null.
            /// </summary>
            public static bool operator ==(StoredAchievement a, StoredAchievement b) {
                return a.id == b.id
                            && a.sentSteps == b.sentSteps
                            && a.notSentSteps == b.notSentSteps
                            && a.totalSteps == b.totalSteps;
            }
            
            public static bool operator !=(StoredAchievement a, StoredAchievement b) {
                return a.id != b.id
                            || a.sentSteps != b.sentSteps
                            || a.notSentSteps != b.notSentSteps
                            || a.totalSteps != b.totalSteps;
            }
        }
    }
}
