namespace GameNetworking {
    
    
    using System;
    using System.IO;
    using System.Collections.Generic;
    using UnityEngine;
    
    
    public class StorageLeaderboard {
        
        private string savefile;
        
        private List<StoredLeaderboard> leaderboards = new List<StoredLeaderboard>();
        
        public StorageLeaderboard() {
        }
        
        public void UpdateStatus(string leaderboardId, long score, bool sentStatus) {
            StorageLeaderboard.StoredLeaderboard leaderboard = this.GetLeaderboard(leaderboardId);
            StorageLeaderboard.StoredLeaderboard y = leaderboard.Clone();
            leaderboard.maxScore = (score > leaderboard.maxScore) ? score : leaderboard.maxScore;
            leaderboard.minScore = (score < leaderboard.minScore) ? score : leaderboard.minScore;
            leaderboard.pending = (sentStatus == false) || (y.pending && ((score < leaderboard.maxScore) || (score > leaderboard.minScore)));
            if ((leaderboard != y)) {
                this.Save();
            }
            Debug.Log(("Updated leaderboard" 
                                + leaderboard.id 
                                + ", max score saved: " 
                                + leaderboard.maxScore 
                                + ", min score saved: " 
                                + leaderboard.minScore 
                                + ".   Changed: " + (leaderboard != y)));
        }
        
        public void SendPendingLeaderboards() {
            StorageLeaderboard.StoredLeaderboard[] pendingLeaderboards = this.GetPendingLeaderboards();
            foreach (StorageLeaderboard.StoredLeaderboard leaderboard in pendingLeaderboards) {
                leaderboard.pending = false;
                Leaderboard.Instance.SendScore(leaderboard.id, leaderboard.maxScore);
                Leaderboard.Instance.SendScore(leaderboard.id, leaderboard.minScore);
            }
        }
        
        private StorageLeaderboard.StoredLeaderboard[] GetPendingLeaderboards() {
            List<StorageLeaderboard.StoredLeaderboard> list = new List<StorageLeaderboard.StoredLeaderboard>();
            foreach (StorageLeaderboard.StoredLeaderboard leaderboard in this.leaderboards) {
                if (leaderboard.IsPending()) {
                    list.Add(leaderboard);
                }
            }
            return list.ToArray();
        }
        
        public void Reset() {
            this.savefile = string.Empty;
            this.leaderboards = new List<StorageLeaderboard.StoredLeaderboard>();
            try {
                File.Delete(this.GetSaveFilePath());
            }
            catch (Exception) {
            }
        }
        
        public StorageLeaderboard.StoredLeaderboard GetLeaderboard(string id) {
            foreach (StorageLeaderboard.StoredLeaderboard leaderboard in leaderboards) {
                if ((leaderboard.id == id)) {
                    return leaderboard;
                }
            }
            StorageLeaderboard.StoredLeaderboard item = new StorageLeaderboard.StoredLeaderboard();
            item.id = id;
            leaderboards.Add(item);
            return item;
        }
        
        public void Save() {
            if (((this.leaderboards.Count > 0) 
                        && !string.IsNullOrEmpty(this.savefile))) {
                MemoryStream memoryStream = new MemoryStream();
                BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
                binaryWriter.Write(this.GetUniqueHash());
                binaryWriter.Write(CommonApp.Md5Sum(this.GetSum(this.leaderboards).ToString()));
                foreach (StorageLeaderboard.StoredLeaderboard leaderboard in this.leaderboards) {
                    binaryWriter.Write(leaderboard.id);
                    binaryWriter.Write(leaderboard.maxScore);
                    binaryWriter.Write(leaderboard.minScore);
                    binaryWriter.Write(leaderboard.pending);
                }
                File.WriteAllBytes(this.savefile, memoryStream.ToArray());
            }
        }
        
        public void Load() {
            if ((this.leaderboards.Count == 0)) {
                List<StorageLeaderboard.StoredLeaderboard> list = new List<StorageLeaderboard.StoredLeaderboard>();
                this.savefile = this.GetSaveFilePath();
                string x = string.Empty;
                if (File.Exists(this.savefile)) {
                    byte[] array = File.ReadAllBytes(this.savefile);
                    BinaryReader binaryReader = new BinaryReader(new MemoryStream(array));
                    int x2 = binaryReader.ReadInt32();
                    x = binaryReader.ReadString();
                    if ((x2 == this.GetUniqueHash())) {
                        while (!this.FinishedReading(binaryReader)) {
                            StorageLeaderboard.StoredLeaderboard storedLeaderboard = new StorageLeaderboard.StoredLeaderboard();
                            bool flag = false;
                            storedLeaderboard.id = binaryReader.ReadString();
                            if (!this.FinishedReading(binaryReader)) {
                                storedLeaderboard.maxScore = binaryReader.ReadInt64();
                            }
                            if (!this.FinishedReading(binaryReader)) {
                                storedLeaderboard.minScore = binaryReader.ReadInt64();
                            }
                            if (!this.FinishedReading(binaryReader)) {
                                storedLeaderboard.pending = binaryReader.ReadBoolean();
                                flag = true;
                            }
                            if (flag) {
                                list.Add(storedLeaderboard);
                            }
                        }
                    }
                }
                if (x.Equals(CommonApp.Md5Sum(this.GetSum(list).ToString()))) {
                    this.leaderboards = list;
                    return;
                }
                return;
            }
        }
        
        private bool FinishedReading(BinaryReader r) {
            return (r.BaseStream.Position >= r.BaseStream.Length);
        }
        
        private int GetUniqueHash() {
            return SystemInfo.deviceUniqueIdentifier.GetHashCode();
        }
        
        private string GetDefaultFileName() {
            return ("data05798" + GameNetwork.Instance.GetDefaultUserId().GetHashCode());
        }
        
        private string GetSaveFilePath() {
            return (Application.persistentDataPath + "/" + this.GetDefaultFileName());
        }
        
        private long GetSum(List<StorageLeaderboard.StoredLeaderboard> leads) {
            long num = 0;
            for (int i = 0; (i < leads.Count); i = (i + 1)) {
                num = (num - leads[i].maxScore);
                num = (num + leads[i].minScore);
                num = (num * (((leads[i].maxScore % 2) == 0) ? 1 : 2));
            }
            return num;
        }
        
        public class StoredLeaderboard {
            
            public string id = string.Empty;
            
            public long maxScore = long.MinValue;
            
            public long minScore = long.MaxValue;
            
            public bool pending = true;
            
            public StoredLeaderboard() {
            }
            
            public bool IsPending() {
                return this.pending;
            }
            
            public StorageLeaderboard.StoredLeaderboard Clone() {
                StorageLeaderboard.StoredLeaderboard storedLeaderboard = new StorageLeaderboard.StoredLeaderboard();
                storedLeaderboard.id = this.id;
                storedLeaderboard.maxScore = this.maxScore;
                storedLeaderboard.minScore = this.minScore;
                storedLeaderboard.pending = this.pending;
                return storedLeaderboard;
            }
            
            public static bool operator ==(StorageLeaderboard.StoredLeaderboard a, StorageLeaderboard.StoredLeaderboard b) {
                return (((((a.id == b.id)
                            && (a.maxScore == b.maxScore))
                            && (a.minScore == b.minScore))
                            && (a.pending == b.pending))
                            && true);
            }
            
            public static bool operator !=(StorageLeaderboard.StoredLeaderboard a, StorageLeaderboard.StoredLeaderboard b) {
                return (((((a.id != b.id)
                            || (a.maxScore != b.maxScore))
                            || (a.minScore != b.minScore))
                            || (a.pending != b.pending))
                            || false);
            }
        }
    }
}
