/*
 * Encrypts files or byte arrays into files, and decrypts files, using a Rijndael key and IV
 * derived from the stored password and the SHA-256 hash of a file path. Every method first calls
 * GenerateKey with a path, which loads Key and IV into this instance's rijndael object, and only
 * then creates the transform, so the transform uses the key for that path. Encryption takes the
 * key from the destination path and decryption from the source path. A file therefore decrypts
 * only when it is opened through the same path string it was written to, and only while the
 * password is unchanged.
 */
#nullable enable

using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

using static System.Text.Encoding;

using PandAConfigManager = PandA.Config.ConfigManager;

namespace PandA.Utils
{
  /// <summary>
  /// Rijndael アルゴリズムで暗号化を行います。
  /// </summary>
  internal class RijndaelEncrypter {

    /// <summary>
    /// PandA for Win32 のバージョンです。
    /// </summary>
    internal static readonly long Version = ( Kernel.Version.Build << 16 ) | Kernel.Version.Revision;
    /// <summary>
    /// 個人固有の情報です。
    /// </summary>
    private static readonly byte[] pepper = new byte[] { 0x50, 0x4C, 0x41, 0x43, 0x45, 0x48, 0x4F, 0x4C, 0x44, 0x45, 0x52 };
    /// <summary>
    /// 一度作成した SHA256CryptoServiceProvider クラスのインスタンスは別のファイルに使い回します。
    /// </summary>
    private static readonly SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();


    /// <summary>
    /// 暗号化するバッファサイズです。
    /// </summary>
    private const int BUFFER_LEN = 1024;
    /// <summary>
    /// 暗号化に用いるインスタンスです。
    /// </summary>
    private readonly RijndaelManaged rijndael = new RijndaelManaged();


    /// <summary>
    /// キーを生成します。
    /// </summary>
    /// <param name="keySize">
    /// キーの大きさをビットで指定します。
    /// </param>
    /// <param name="blockSize">
    /// ブロックの大きさをビットで指定します。
    /// </param>
    /// <param name="salt">
    /// ソルトを指定します。
    /// </param>
    /// <param name="key">
    /// 生成されたキーが返されます。
    /// </param>
    /// <param name="iv">
    /// 生成された初期化ベクトルが返されます。
    /// </param>
    protected virtual void GenerateKey( int keySize, int blockSize, byte[] salt, out byte[] key, out byte[] iv ) {
      // The seed is the salt followed by the pepper bytes. With the 32-byte SHA-256 salt from the
      // other overload, the salt fills the first 32 bytes. An override must return a key of
      // keySize/8 bytes and an IV of blockSize/8 bytes, or assigning them to rijndael throws
      // CryptographicException.
      byte[] seed = new byte[ salt.Length + pepper.Length ];
      Buffer.BlockCopy( salt  , 0, seed, 0         , salt.Length   );
      Buffer.BlockCopy( pepper, 0, seed, salt.Length, pepper.Length );
      // PBKDF2 runs 4096 iterations over the password value. Any change to that value changes
      // every derived key, so files written before the change no longer decrypt.
      var rfc2898 = new Rfc2898DeriveBytes( PandAConfigManager.Credential.UnprotectedPassword, seed ) { IterationCount = 4096 };
      // Key and IV are consecutive output of one derive stream. With RijndaelManaged's default
      // 256-bit key and 128-bit block, bytes 0–31 become the key and bytes 32–47 the IV.
      key = rfc2898.GetBytes( keySize   / 8 );
      iv  = rfc2898.GetBytes( blockSize / 8 );
    }

    /// <summary>
    /// <see cref="RijndaelEncrypter.sha256"/> からハッシュ値を算出し、それを基にキーを生成します。
    /// </summary>
    /// <param name="salt">
    /// ソルトを指定します。
    /// </param>
    private void GenerateKey( string salt ) {
      // The path is UTF-8 encoded and hashed as a plain string, so "C:\a.dat" and "c:\a.dat" give
      // different keys even when both name the same file.
      byte[] source = UTF8.GetBytes( salt );
      byte[] hash = sha256.ComputeHash( source );
      GenerateKey( rijndael.KeySize, rijndael.BlockSize, hash, out byte[] key, out byte[] iv );
      // Key and IV stay on the rijndael field until the next call. CreateEncryptor and
      // CreateDecryptor use whatever is set at the moment they are called.
      rijndael.Key = key;
      rijndael.IV  = iv;
    }

    /// <summary>
    /// ファイルを暗号化します。
    /// </summary>
    /// <param name="source">
    /// 暗号化するファイルのパスを指定します。
    /// </param>
    /// <param name="destination">
    /// 暗号化されたファイルのパスを指定します。
    /// </param>
    internal void EncryptFile( string source, string destination ) {
      // The key comes from the destination path; DecryptFile must later receive this same string
      // as its source.
      GenerateKey( destination );
      // 出力先
      using FileStream dst = new FileStream( destination, FileMode.Create, FileAccess.Write );
      // 暗号化オブジェクトの生成
      using ICryptoTransform encryptor = rijndael.CreateEncryptor();
      // 暗号化用ストリームの生成
      using CryptoStream crypto = new CryptoStream( dst, encryptor, CryptoStreamMode.Write );
      // 入力元
      using FileStream src = new FileStream( source, FileMode.Open, FileAccess.Read );
      // 暗号化ストリームに書き込む
      Byte[] buffer = new byte[ BUFFER_LEN ];
      int count;
      // Read returns at most BUFFER_LEN bytes and 0 at end of file. Only count bytes are written,
      // so a short last read never passes stale buffer contents. When the method ends, the using
      // declarations dispose src, then crypto, which writes the final padded block, then dst. With
      // the default PKCS7 padding, a 1000-byte file becomes 1008 bytes and a 1024-byte file
      // becomes 1040.
      while( ( count = src.Read( buffer, 0, BUFFER_LEN ) ) > 0 ) {
        crypto.Write( buffer, 0, count );
      }
    }

    /// <summary>
    /// ファイルを暗号化します。
    /// </summary>
    /// <param name="source">
    /// 暗号化するファイルのパスを指定します。
    /// </param>
    /// <param name="destination">
    /// 暗号化されたファイルのパスを指定します。
    /// </param>
    internal async Task EncryptFileAsync( string source, string destination ) {
      // Keyed exactly as EncryptFile, so files from either method decrypt with either decrypt
      // method.
      GenerateKey( destination );
      // 出力先
      using FileStream dst = new FileStream( destination, FileMode.Create, FileAccess.Write );
      // 暗号化オブジェクトの生成
      using ICryptoTransform encryptor = rijndael.CreateEncryptor();
      // 暗号化用ストリームの生成
      using CryptoStream crypto = new CryptoStream( dst, encryptor, CryptoStreamMode.Write );
      // 入力元
      using FileStream src = new FileStream( source, FileMode.Open, FileAccess.Read );
      // 暗号化ストリームに書き込む
      Byte[] buffer = new byte[ BUFFER_LEN ];
      int count;
      // The awaits keep reads and writes in order. The final padded block is written by the
      // synchronous disposal of crypto when the method returns.
      while( ( count = await src.ReadAsync( buffer, 0, BUFFER_LEN ) ) > 0 ) {
        await crypto.WriteAsync( buffer, 0, count );
      }
    }

    /// <summary>
    /// バイト配列を暗号化します。
    /// </summary>
    /// <param name="data">
    /// 暗号化するバイト配列を指定します。
    /// </param>
    /// <param name="destination">
    /// 暗号化されたバイト配列の出力先ファイルを指定します。
    /// </param>
    internal void EncryptBytes( byte[] data, string destination ) {
      // The whole array is written in one call. An empty array still produces one 16-byte block,
      // because disposing crypto pads and writes the final block.
      GenerateKey( destination );
      // 出力先
      using FileStream dst = new FileStream( destination, FileMode.Create, FileAccess.Write );
      // 暗号化オブジェクトの生成
      using ICryptoTransform encryptor = rijndael.CreateEncryptor();
      // 暗号化用クラスの生成
      using CryptoStream crypto = new CryptoStream( dst, encryptor, CryptoStreamMode.Write );
      crypto.Write( data, 0, data.Length );
    }

    /// <summary>
    /// バイト配列を暗号化します。
    /// </summary>
    /// <param name="data">
    /// 暗号化するバイト配列を指定します。
    /// </param>
    /// <param name="destination">
    /// 暗号化されたバイト配列の出力先ファイルを指定します。
    /// </param>
    internal async Task EncryptBytesAsync( byte[] data, string destination ) {
      GenerateKey( destination );
      // 出力先
      using FileStream dst = new FileStream( destination, FileMode.Create, FileAccess.Write );
      // 暗号化オブジェクトの生成
      using ICryptoTransform encryptor = rijndael.CreateEncryptor();
      using CryptoStream crypto = new CryptoStream( dst, encryptor, CryptoStreamMode.Write );
      // Produces the same bytes as EncryptBytes for the same data and destination.
      await crypto.WriteAsync( data, 0, data.Length );
    }

    /// <summary>
    /// ファイルを復号化します。
    /// </summary>
    /// <param name="source">
    /// 復号化するファイルのパスを指定します。
    /// </param>
    /// <param name="destination">
    /// 復号化されたファイルのパスを指定します。
    /// </param>
    internal void DecryptFile( string source, string destination ) {
      // This must be the same path string used as destination when the file was encrypted.
      GenerateKey( source );
      // 入力元
      using FileStream src = new FileStream( source, FileMode.Open, FileAccess.Read );
      // 復号化オブジェクトの生成
      using ICryptoTransform decryptor = rijndael.CreateDecryptor();
      // 復号化用ストリームの生成
      using CryptoStream crypto = new CryptoStream( src, decryptor, CryptoStreamMode.Read );
      
      using FileStream dst = new FileStream( destination, FileMode.Create, FileAccess.Write );
      Byte[] buffer = new byte[ BUFFER_LEN ];
      int count;
      // CryptoStream strips the padding on the last block. A wrong key usually surfaces here as a
      // CryptographicException on the final read, after earlier blocks have already been written
      // to destination.
      while( ( count = crypto.Read( buffer, 0, BUFFER_LEN ) ) > 0 ) {
        dst.Write( buffer, 0, count );
      }
    }

    /// <summary>
    /// ファイルを復号化します。
    /// </summary>
    /// <param name="source">
    /// 復号化するファイルのパスを指定します。
    /// </param>
    /// <param name="destination">
    /// 復号化されたファイルのパスを指定します。
    /// </param>
    internal async Task DecryptFileAsync( string source, string destination ) {
      GenerateKey( source );
      // 入力元
      using FileStream src = new FileStream( source, FileMode.Open, FileAccess.Read );
      // 復号化オブジェクトの生成
      using ICryptoTransform decryptor = rijndael.CreateDecryptor();
      // 復号化用ストリームの生成
      using CryptoStream crypto = new CryptoStream( src, decryptor, CryptoStreamMode.Read );
      // 出力先
      using FileStream dst = new FileStream( destination, FileMode.Create, FileAccess.Write );

      // バッファの生成
      var buffer = new byte[ BUFFER_LEN ];

      // ストリームから読み込みつつファイルに書き込む
      int count;
      // Async counterpart of DecryptFile; the same path and padding rules apply.
      while( ( count = await crypto.ReadAsync( buffer, 0, BUFFER_LEN ) ) > 0 ) {
        await dst.WriteAsync( buffer, 0, count );
      }
    }
  } // class RijndaelEncrypter
}
