/*
 * Computes a lowercase hexadecimal MD5 digest of a byte array, without separators.
 */
using System.Security.Cryptography;
using UnityEngine;

public class ChecksumCalculator 
{
	public static string Calc(byte[] dataBytes)
	{
		return System.BitConverter.ToString(MD5.Create().ComputeHash(dataBytes)).Replace("-", "").ToLower();
	}
}
