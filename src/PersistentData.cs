/*
 * Keeps a best score in a Triple DES encrypted file under persistentDataPath, with key and IV
 * built from the device's unique identifier. Awake builds the path, key and IV. Start loads the
 * file or, if it is absent, writes a zero score. SetBestScore changes only memory, so SaveData
 * must be called to persist the score.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.IO;

public class PersistentData : MonoBehaviour
{
    private int bestScore;
    private static readonly int KeyLength = 24;
    private static readonly int IVLength = 8;
    
    private string filePath;
	private TripleDES algorithm;
	private TripleDESCryptoServiceProvider serviceProvider;

	void Awake()
    {
        bestScore = 0;
        filePath = Application.persistentDataPath + "/Data.txt";
        
        string key = SystemInfo.deviceUniqueIdentifier;
		algorithm = TripleDES.Create();
		algorithm.Key = MakeKey(key);
		algorithm.IV = MakeIV(key);
		serviceProvider = new TripleDESCryptoServiceProvider();
	}
	
	// Use this for initialization
	void Start () {
	    LoadData();
	}
    
    byte[] MakeKey(string input)
    {
        // Pads with '0' or truncates to 24 characters, e.g. "abc" becomes "abc" plus 21 zeros;
        // ASCII then gives 24 bytes, a 192-bit key.
        string key = input.PadRight(KeyLength, '0').Substring(0, KeyLength);
		return System.Text.Encoding.ASCII.GetBytes(key);
    }
    
    byte[] MakeIV(string input)
    {
        // The same rule with 8 characters, so the IV repeats the key's first 8 bytes.
        string IV = input.PadRight(IVLength, '0').Substring(0, IVLength);
		return System.Text.Encoding.ASCII.GetBytes(IV);
    }
    
    public void SetBestScore(int value)
    {
        bestScore = value;
    }
    
    public int GetBestScore()
    {
        return bestScore;
    }
	
	public void SaveData()
	{
		// FileMode.Create truncates any old file, so only the latest score is kept.
		FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);    
		CryptoStream encStream = new CryptoStream(fs, serviceProvider.CreateEncryptor(algorithm.Key, algorithm.IV), CryptoStreamMode.Write);
		StreamWriter writer = new StreamWriter(encStream);
		writer.Write(bestScore);
        
		writer.Flush();
		// FlushFinalBlock writes the padded last block; without it the file could not be
		// decrypted.
		encStream.FlushFinalBlock();
		writer.Close();
		encStream.Close();
		fs.Close();
	}
	
	public void LoadData()
	{
		if (File.Exists(filePath))
		{
			FileStream fs = new FileStream (filePath, FileMode.Open, FileAccess.Read);
			CryptoStream decStream = new CryptoStream (fs, serviceProvider.CreateDecryptor(algorithm.Key, algorithm.IV), CryptoStreamMode.Read);
			StreamReader reader = new StreamReader(decStream);
			try
			{
				// The file holds the score as decimal text with no newline. A corrupt or
				// undecryptable file throws here; finally still closes the streams, and the
				// exception reaches the caller.
				bestScore = int.Parse(reader.ReadLine());
			}
			finally
			{
				reader.Close();
				decStream.Close();
				fs.Close();
			}
		}
		else
		{
			bestScore = 0;
            SaveData();
		}
	}
}
