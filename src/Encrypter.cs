/*
 * Encrypts a string to Base64 text and decrypts it back using Rijndael in CBC mode with PKCS7
 * padding and 256-bit key and block sizes. Both methods set up the cipher the same way and fall
 * back to the static defaults when the key or IV argument is null. They turn key, IV and text into
 * bytes with UTF-8, so text decrypts only with the same key and IV strings used to encrypt it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class Encrypter
{
    /// <summary>
    /// These are public and mutable, so reassigning either one changes every later call that omits
    /// the matching argument, including Decrypt calls for data encrypted under the earlier value.
    /// </summary>
    public static string defaultKey = "REPLACE_WITH_32_CHARACTER_KEY___";
    public static string defaultIV = "REPLACE_WITH_32_CHARACTER_IV____";

    /// <summary>
    /// 受け取った文字列をAES暗号化して返却する
    /// </summary>
    /// <param name="prmTextToEncrypt">暗号化する文字列</param>
    /// <param name="prmKey">暗号化キー</param>
    /// <param name="prmIV">初期化ベクトル(32文字)</param>
    public static string Encrypt(string prmTextToEncrypt, string prmKey = null, string prmIV = null)
    {
        // 暗号化する文字列
        string TextToEncrypt = prmTextToEncrypt;

        // RijndaelManagedオブジェクトを作成
        RijndaelManaged Rijndael = new RijndaelManaged();
        Rijndael.Padding = PaddingMode.PKCS7;
        Rijndael.Mode = CipherMode.CBC;
        Rijndael.KeySize = 256;
        // A 256-bit block needs a 32-byte IV and the 256-bit key size needs a 32-byte key, so key
        // and IV of other lengths are rejected when the transform is created.
        Rijndael.BlockSize = 256;

        // 文字列をバイト型配列に変換する
        byte[] Encrypted;
        byte[] strBytes = new byte[0];

        byte[] KeyBytes = new byte[0];

        byte[] IVBytes = new byte[0];

        if (prmKey == null)
        {
            prmKey = defaultKey;
        }

        if (prmIV == null)
        {
            prmIV = defaultIV;
        }

        // Lengths count UTF-8 bytes rather than characters: 32 ASCII characters give 32 bytes, but
        // each non-ASCII character adds extra bytes.
        KeyBytes = System.Text.Encoding.UTF8.GetBytes(prmKey);
        IVBytes = System.Text.Encoding.UTF8.GetBytes(prmIV);

        // 共有鍵と初期化ベクトルを指定して暗号化オブジェクトを作成
        ICryptoTransform Encryptor = Rijndael.CreateEncryptor(KeyBytes, IVBytes);

        // メモリストリームオブジェクトを作成
        MemoryStream msEncrypt = new MemoryStream();

        // メモリストリームと暗号化オブジェクトを関連付ける
        CryptoStream csEncrypt = new CryptoStream(msEncrypt, Encryptor, CryptoStreamMode.Write);

        strBytes = System.Text.Encoding.UTF8.GetBytes(TextToEncrypt);

        // バイナリデータを書込み
        csEncrypt.Write(strBytes, 0, strBytes.Length);

        // Flush
        csEncrypt.FlushFinalBlock();

        // Example: a 3-byte plaintext pads to one 32-byte block, and empty text still yields a
        // full padding block; 32 bytes become 44 Base64 characters.
        Encrypted = msEncrypt.ToArray();

        return (Convert.ToBase64String(Encrypted));

    }

    /// <summary>
    /// 受け取った文字列をAES復号化を行った結果を返却する
    /// </summary>
    /// <param name="prmTextToDecrypt">暗号化文字列</param>
    /// <param name="prmKey">暗号化キー</param>
    /// <param name="prmIV">初期化ベクトル(32文字)</param>
    public static string Decrypt(string prmTextToDecrypt, string prmKey = null, string prmIV = null)
    {
        // 暗号化された文字列
        string TextToDecrypt = prmTextToDecrypt;

        // RijndaelManagedオブジェクトを作成
        RijndaelManaged Rijndael = new RijndaelManaged();
        Rijndael.Padding = PaddingMode.PKCS7;
        Rijndael.Mode = CipherMode.CBC;
        Rijndael.KeySize = 256;
        Rijndael.BlockSize = 256;

        byte[] KeyBytes = new byte[0];

        byte[] IVBytes = new byte[0];

        if (prmKey == null)
        {
            prmKey = defaultKey;
        }

        if (prmIV == null)
        {
            prmIV = defaultIV;
        }

        KeyBytes = Encoding.UTF8.GetBytes(prmKey);
        IVBytes = Encoding.UTF8.GetBytes(prmIV);

        ICryptoTransform Decryptor = Rijndael.CreateDecryptor(KeyBytes, IVBytes);

        // string型からbyte配列
        byte[] bytDT = Convert.FromBase64String(TextToDecrypt);
        // PKCS7 padding makes the ciphertext at least one byte longer than the plaintext, so a
        // buffer of the ciphertext's length always holds the decrypted bytes.
        byte[] plain = new byte[bytDT.Length];

        // メモリストリームオブジェクトを作成
        MemoryStream msDecrypt = new MemoryStream(bytDT);

        // メモリストリームと復号化オブジェクトを関連付ける
        CryptoStream csDecrypt = new CryptoStream(msDecrypt, Decryptor, CryptoStreamMode.Read);

        // 復号化データを読込む
        int total = 0;
        int n;
        // Read may return fewer bytes than requested, so the loop fills the buffer until Read
        // returns zero; total ends as the real plaintext length, e.g. 3 of 32.
        while ((n = csDecrypt.Read(plain, total, plain.Length - total)) > 0)
        {
            total += n;
        }

        return (Encoding.UTF8.GetString(plain, 0, total));

    }
}
