namespace GameNetworking {
    
    
    using System;
    using System.IO;
    using System.Collections.Generic;
    using UnityEngine;
    
    
    public class StorageAchievement {
        
        private string savefile;
        
        private List<StoredAchievement> achievements = new List<StoredAchievement>();
        
        public StorageAchievement() {
        }
        
        public void UpdateStatus(string achievementId, double percent, bool sentStatus) {
            int num = Mathf.RoundToInt(((float)(percent * 1000)));
            int ofTotal = 100000;
            this.UpdateStatus(achievementId, num, ofTotal, sentStatus);
        }
        
        public void UpdateStatus(string achievementId, int steps, int ofTotal, bool sentStatus) {
            StorageAchievement.StoredAchievement achievement = this.GetAchievement(achievementId);
            StorageAchievement.StoredAchievement y = achievement.Clone();
            if (sentStatus) {
                achievement.sentSteps = Mathf.Clamp(steps + achievement.sentSteps, 0, ofTotal);
            }
            else {
                achievement.notSentSteps = Mathf.Clamp(achievement.notSentSteps + steps, 0, ofTotal - achievement.sentSteps);
            }
            achievement.totalSteps = ofTotal;
            if ((achievement != y)) {
                this.Save();
            }
            Debug.Log(("Updated achievement " 
                                + achievement.id 
                                + ", steps not sent: " 
                                + achievement.notSentSteps 
                                + ",  sent steps: " 
                                + achievement.sentSteps 
                                + ", total steps to complete: " 
                                + achievement.totalSteps 
                                + ".   Changed: " + (achievement != y)));
        }
        
        public void MergeAchievements(UnityEngine.SocialPlatforms.IAchievement[] achs) {
            if ((achs != null)) {
                bool flag = false;
                foreach (UnityEngine.SocialPlatforms.IAchievement achievement in achs) {
                    foreach (StorageAchievement.StoredAchievement achievement2 in this.achievements) {
                        if ((achievement.id.Equals(achievement2.id) && (achievement.percentCompleted > achievement2.GetCompletedPercent()))) {
                            achievement2.SetPercentCompleted(achievement.percentCompleted);
                            flag = true;
                        }
                    }
                }
                if (flag) {
                    this.Save();
                }
            }
        }
        
        public void SendPendingAchievemetns() {
            StorageAchievement.StoredAchievement[] pendingAchievements = this.GetPendingAchievements();
            foreach (StorageAchievement.StoredAchievement achievement in pendingAchievements) {
                int notSentSteps = achievement.notSentSteps;
                achievement.notSentSteps = 0;
                Achievement.Instance.ReportProgress(achievement.id, notSentSteps, achievement.totalSteps);
            }
        }

        private StorageAchievement.StoredAchievement[] GetPendingAchievements() {
            List<StorageAchievement.StoredAchievement> list = new List<StorageAchievement.StoredAchievement>();
            for (int i = 0; (i < this.achievements.Count); i = (i + 1)) {
                if (this.achievements[i].IsPending()) {
                    list.Add(achievements[i]);
                }
            }
            return list.ToArray();
        }
        
        public void Reset() {
            this.savefile = string.Empty;
            this.achievements = new List<StorageAchievement.StoredAchievement>();
            File.Delete(this.GetSaveFilePath());
        }
        
        public StorageAchievement.StoredAchievement GetAchievement(string id) {
            for (int i = 0; (i < achievements.Count); i = (i + 1)) {
                if ((achievements[i].id == id)) {
                    return achievements[i];
                }
            }
            StorageAchievement.StoredAchievement item = new StorageAchievement.StoredAchievement();
            item.id = id;
            achievements.Add(item);
            return item;
        }
        
        public void Save() {
            if (((this.achievements.Count > 0) 
                        && !string.IsNullOrEmpty(this.savefile))) {
                MemoryStream memoryStream = new MemoryStream();
                BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
                binaryWriter.Write(this.GetUniqueHash());
                binaryWriter.Write(CommonApp.Md5Sum(this.GetSum(this.achievements).ToString()));
                for (int i = 0; (i < this.achievements.Count); i = (i + 1)) {
                    binaryWriter.Write(this.achievements[i].id);
                    binaryWriter.Write(this.achievements[i].notSentSteps);
                    binaryWriter.Write(this.achievements[i].sentSteps);
                    binaryWriter.Write(this.achievements[i].totalSteps);
                }
                File.WriteAllBytes(this.savefile, memoryStream.ToArray());
            }
        }
        
        public void Load() {
            if ((this.achievements.Count == 0)) {
                List<StorageAchievement.StoredAchievement> list = new List<StorageAchievement.StoredAchievement>();
                this.savefile = this.GetSaveFilePath();
                string x = string.Empty;
                if (File.Exists(this.savefile)) {
                    byte[] array = File.ReadAllBytes(this.savefile);
                    BinaryReader binaryReader = new BinaryReader(new MemoryStream(array));
                    int x2 = binaryReader.ReadInt32();
                    x = binaryReader.ReadString();
                    if ((x2 == this.GetUniqueHash())) {
                        while (!this.FinishedReading(binaryReader)) {
                            StorageAchievement.StoredAchievement storedAchievement = new StorageAchievement.StoredAchievement();
                            bool flag = false;
                            storedAchievement.id = binaryReader.ReadString();
                            if (!this.FinishedReading(binaryReader)) {
                                storedAchievement.notSentSteps = binaryReader.ReadInt32();
                            }
                            if (!this.FinishedReading(binaryReader)) {
                                storedAchievement.sentSteps = binaryReader.ReadInt32();
                            }
                            if (!this.FinishedReading(binaryReader)) {
                                storedAchievement.totalSteps = binaryReader.ReadInt32();
                                flag = true;
                            }
                            if (flag) {
                                list.Add(storedAchievement);
                            }
                        }
                    }
                }
                if (x.Equals(CommonApp.Md5Sum(this.GetSum(list).ToString()))) {
                    this.achievements = list;
                }
                else {
                    this.achievements.Clear();
                }
            }
        }
        
        private bool FinishedReading(BinaryReader r) {
            return (r.BaseStream.Position >= r.BaseStream.Length);
        }
        
        private int GetUniqueHash() {
            return SystemInfo.deviceUniqueIdentifier.GetHashCode();
        }
        
        private string GetDefaultFileName() {
            return ("data04568" + GameNetwork.Instance.GetDefaultUserId().GetHashCode());
        }
        
        private string GetSaveFilePath() {
            return (Application.persistentDataPath + "/" + this.GetDefaultFileName());
        }
        
        private int GetSum(List<StorageAchievement.StoredAchievement> achs) {
            int num = 0;
            for (int i = 0; (i < achs.Count); i = (i + 1)) {
                num = (num + achs[i].notSentSteps);
                num = (num + achs[i].sentSteps);
                num = (num * (achs[i].IsPending() ? 1 : 2));
            }
            return num;
        }
        
        public class StoredAchievement {

            public string id = string.Empty;
            
            public int sentSteps = 0;
            
            public int notSentSteps = 0;
            
            public int totalSteps = 100;
            
            public StoredAchievement() {
            }
            
            public double GetCompletedPercent() {
                return (((double)(this.sentSteps) / (double)(this.totalSteps)) * 100);
            }
            
            public bool IsPending() {
                return (this.notSentSteps > 0);
            }
            
            public bool IsCompleted() {
                return ((this.sentSteps + this.notSentSteps) >= this.totalSteps);
            }
            
            public void SetPercentCompleted(double percent) {
                int num = this.sentSteps;
                this.sentSteps = Mathf.RoundToInt(((float)(((percent * this.totalSteps) / 100))));
                if ((num < this.sentSteps)) {
                    this.notSentSteps = (this.notSentSteps - (this.sentSteps - num));
                }
                this.notSentSteps = Mathf.Clamp(this.notSentSteps, 0, (this.totalSteps - this.sentSteps));
            }
            
            public StorageAchievement.StoredAchievement Clone() {
                StorageAchievement.StoredAchievement storedAchievement = new StorageAchievement.StoredAchievement();
                storedAchievement.id = this.id;
                storedAchievement.sentSteps = this.sentSteps;
                storedAchievement.notSentSteps = this.notSentSteps;
                storedAchievement.totalSteps = this.totalSteps;
                return storedAchievement;
            }
            
            public static bool operator ==(StorageAchievement.StoredAchievement a, StorageAchievement.StoredAchievement b) {
                return (((((a.id == b.id)
                            && (a.sentSteps == b.sentSteps))
                            && (a.notSentSteps == b.notSentSteps))
                            && (a.totalSteps == b.totalSteps))
                            && true);
            }
            
            public static bool operator !=(StorageAchievement.StoredAchievement a, StorageAchievement.StoredAchievement b) {
                return (((((a.id != b.id)
                            || (a.sentSteps != b.sentSteps))
                            || (a.notSentSteps != b.notSentSteps))
                            || (a.totalSteps != b.totalSteps))
                            || false);
            }
        }
    }
}
