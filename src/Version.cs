/*
 * Holds the program's current version number as a constant.
 */
using System;

class Version {
	public const int CurrentVersion = 117;
}
