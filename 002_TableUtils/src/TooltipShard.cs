/*
 * Fills a shard tooltip with the Name and Description fields of the shardIndex entry in the
 * ShardInfo JSON data.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipShard : TooltipParent
{
    public CustomText Name;
    public CustomText Description;
    
    public void Set(string shardIndex)
    {
        Name.text = (string)JSONManager.GetSJObject("ShardInfo", true)[shardIndex]["Name"];
        Description.text = (string)JSONManager.GetSJObject("ShardInfo", true)[shardIndex]["Description"];
    }
}
