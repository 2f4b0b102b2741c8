/*
 * Encrypts strings and byte arrays with a fixed Rijndael key and saves them to files, then reads
 * and decrypts them back. For strings, the text becomes UTF-8 bytes, is encrypted, and is stored
 * as Base64 text. For byte arrays, the raw ciphertext is stored. Each Encrypt and Decrypt overload
 * builds its own cipher with the same key, mode and padding, so a file must be read back by the
 * Load method that matches the Create method which wrote it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
public class DataSaver
{
	// class use only string
	private const string keyString = "KEY_PLACEHOLDER_0000000000000000"; 
	public DataSaver ()
	{
	}
	
	//file encrypt (string to be encrypted , return result)
	public string Encrypt(string toE)
	{
		byte[] encrypted = Encoding.UTF8.GetBytes(toE);  
		byte[] fina = Encrypt(encrypted);
		// PKCS7 pads to whole 16-byte blocks: a 5-byte input gives 16 cipher bytes, which become
		// 24 Base64 characters.
		string final = Convert.ToBase64String(fina, 0, fina.Length);
		return final;
	}
	public byte[] Encrypt(byte[] toE)
	{
		byte[] key = Encoding.UTF8.GetBytes(keyString);
		RijndaelManaged rm = new RijndaelManaged(); 
		rm.Key = key;          
		rm.Mode = CipherMode.ECB;      
		rm.Padding = PaddingMode.PKCS7;
		
		ICryptoTransform ct = rm.CreateEncryptor();
		
		byte[] encrypted = toE;
		// The whole input goes through in one call; a 16-byte input gains a full padding block and
		// comes out as 32 bytes.
		byte[] final = ct.TransformFinalBlock(encrypted, 0, encrypted.Length);
		
		return final;
	}
	public string Decrypt(string toD)
	{
		// Throws FormatException if the text is not valid Base64.
		byte [] text = Convert.FromBase64String(toD);        
		return Encoding.UTF8.GetString(Decrypt(text)); 
	}
	public byte[] Decrypt(byte[] toD)
	{
		byte[] key = Encoding.UTF8.GetBytes(keyString); 
		RijndaelManaged rm = new RijndaelManaged(); 
		rm.Key = key; 
		rm.Mode = CipherMode.ECB; 
		rm.Padding = PaddingMode.PKCS7;
		
		ICryptoTransform ct = rm.CreateDecryptor();
		
		byte[] encrypted = toD;
		// Throws CryptographicException when the input is not whole blocks or the padding does not
		// check out, such as data not produced by Encrypt with this key.
		byte[] final = ct.TransformFinalBlock(encrypted, 0, encrypted.Length);
		
		return final; 
	}
	
	//encrypted / string data to and from file
	public void CreateFileForStringData(string fileName,string thisData)
	{
		string filePath = fileName;
		
		// FileMode.Create replaces any existing file of that name.
		FileStream fileStream = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite);		
		UTF8Encoding  temp = new UTF8Encoding();
		StreamWriter sw = new StreamWriter(fileStream,temp);
		
		string encrypData = Encrypt(thisData);
		
		sw.Write(encrypData);
		sw.Close();
		
		fileStream.Close();
	}
	public string LoadFileForStringData(string fileName)
	{
		// FileMode.Open throws if the file does not exist; hasFile can be checked first.
		FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite);
		
		UTF8Encoding  temp = new UTF8Encoding();
		StreamReader sr = new StreamReader(fileStream,temp);
		
		string dataString = sr.ReadToEnd();
		sr.Close();
		
		fileStream.Close();
		
		string decrypedString = Decrypt(dataString);
		
		return decrypedString;
	}
	
	//encrypted / bytes to and from file
	public void CreateFileForByteData(string fileName, byte[] thisData)
	{
		FileStream fileStream = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite);
		UTF8Encoding  temp = new UTF8Encoding();
		
		BinaryWriter sw = new BinaryWriter(fileStream,temp);
		
		byte[] encrypData = Encrypt(thisData);
		
		// The ciphertext is written with no length prefix, which is why the loader reads the full
		// file length.
		sw.Write(encrypData);
		sw.Close();
		
		fileStream.Close();
	}
	public byte[] LoadFileForByteData(string fileName)
	{
		FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite);
		UTF8Encoding  temp = new UTF8Encoding();
		
		BinaryReader sr = new BinaryReader(fileStream,temp);
		// ToInt32 throws OverflowException for files longer than int.MaxValue bytes.
		int length = (int)System.Convert.ToInt32(fileStream.Length);
		
		byte[] aim = new byte[length];
		aim = sr.ReadBytes(length);
		
		sr.Close();
		
		fileStream.Close();
		
		byte[] decrypedString = Decrypt(aim);
		
		return decrypedString;
	}
	
	//check for file exist
	public bool hasFile(string fileName)
	{
		return File.Exists(fileName);
	}
}
