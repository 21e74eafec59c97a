/*
 * Tag strings that the result screens wrap around the race position text.
 */
using UnityEngine;

public class TCCommon
{
    public const string C_SUCCESS_TAG = "[#77E036]";
    public const string C_FAILURE_TAG = "[#E50309]";
    public const string C_WHITE_TAG = "[#FFFFFF]";
}
