/*
 * Rank query response holding a start position and a Data string.
 */
using Newtonsoft.Json;


public class RankItemResponseData
{
    public int startPos;
    public string Data;
}
