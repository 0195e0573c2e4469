/*
 * Holds two separate string compression schemes whose outputs must not be mixed. Zip and UnZip
 * treat every char as one byte and carry a raw Deflate stream as a string of chars 0 to 255.
 * CompressString and DecompressString encode the text as UTF-8 and gzip it. They then prefix the
 * original byte count and return Base64 text.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Unity.IO.Compression;
using System;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public static class StringCompressor
    {

        /// <summary>
        /// Zip a string.
        /// </summary>
        /// <param name="value">String for zipping.</param>
        /// <returns>Zipped string.</returns>
        public static string Zip(string value)
        {
            //Transform string into byte[]  
            byte[] byteArray = new byte[value.Length];
            // Casting to byte keeps only the low 8 bits, so only chars 0 to 255 come back
            // unchanged from UnZip.
            int indexBA = 0;
            foreach (char item in value.ToCharArray())
            {
                byteArray[indexBA++] = (byte)item;
            }

            //Prepare for compress
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            Unity.IO.Compression.DeflateStream sw = new Unity.IO.Compression.DeflateStream(ms,
                Unity.IO.Compression.CompressionMode.Compress);

            //Compress
            sw.Write(byteArray, 0, byteArray.Length);
            //Close, DeflateStream have to be closed before accessing MemoryStream.
            sw.Close();

            //Transform byte[] zip data to string
            byteArray = ms.ToArray();
            System.Text.StringBuilder sB = new System.Text.StringBuilder(byteArray.Length);
            foreach (byte item in byteArray)
            {
                sB.Append((char)item);
            }
            ms.Close();
            sw.Dispose();
            ms.Dispose();

            return sB.ToString();
        }

        public static string UnZip(string value)
        {
            //Transform string into byte[]
            byte[] byteArray = new byte[value.Length];
            int indexBA = 0;
            foreach (char item in value.ToCharArray())
            {
                byteArray[indexBA++] = (byte)item;
            }

            //Prepare for decompress
            System.IO.MemoryStream ms = new System.IO.MemoryStream(byteArray);
            Unity.IO.Compression.DeflateStream sr = new Unity.IO.Compression.DeflateStream(ms,
                Unity.IO.Compression.CompressionMode.Decompress);

            //Reset variable to collect uncompressed result
            byteArray = new byte[byteArray.Length];

            //Decompress and transform byte[] unzip data to string
            System.Text.StringBuilder sB = new System.Text.StringBuilder(byteArray.Length);
            int rByte;
            // Reads in chunks the size of the compressed input and appends each decompressed byte
            // as a char, so output longer than the input just takes more passes.
            while ((rByte = sr.Read(byteArray, 0, byteArray.Length)) > 0)
            {
                for (int i = 0; i < rByte; i++)
                {
                    sB.Append((char)byteArray[i]);
                }
            }
            sr.Close();
            ms.Close();
            sr.Dispose();
            ms.Dispose();

            return sB.ToString();
        }

		public static string CompressString( string text )
		{
			var bytes = Encoding.UTF8.GetBytes( text ); 
			var ms = new MemoryStream();

			// leaveOpen is true so ms can still be read after the gzip stream is disposed, which
			// flushes the compressed data into it.
			using( var gs = new GZipStream( ms , CompressionMode.Compress , true ) )
				gs.Write( bytes , 0 , bytes.Length );

			ms.Position = 0; 
			var compressedData = new byte[ms.Length];
			ms.Read( compressedData , 0 , compressedData.Length );

			var gZipBuffer = new byte[compressedData.Length + 4];
			Buffer.BlockCopy( compressedData , 0 , gZipBuffer , 4 , compressedData.Length );
			// The first 4 bytes hold the uncompressed UTF-8 length in BitConverter's machine byte
			// order. For example, "hé" is 3 bytes, so the header encodes 3 and the gzip data
			// follows at offset 4.
			Buffer.BlockCopy( BitConverter.GetBytes( bytes.Length ) , 0 , gZipBuffer , 0 , 4 );
			return Convert.ToBase64String( gZipBuffer );
		}

		public static string DecompressString( string compressedText )
		{
			var gZipBuffer = Convert.FromBase64String( compressedText );
			using( var ms = new MemoryStream() ) {
				// The length header sizes the output buffer, and the gzip data starts after it at
				// offset 4.
				var dataLength = BitConverter.ToInt32( gZipBuffer , 0 );
				ms.Write( gZipBuffer , 4 , gZipBuffer.Length - 4 );

				var buffer = new byte[dataLength];

				ms.Position = 0;
				int total = 0;
				using( var gs = new GZipStream( ms , CompressionMode.Decompress ) )
				{
					int read;
					while( total < buffer.Length && ( read = gs.Read( buffer , total , buffer.Length - total ) ) > 0 )
						total += read;
				}

				return Encoding.UTF8.GetString( buffer , 0 , total );
			}
		}
    }
}
