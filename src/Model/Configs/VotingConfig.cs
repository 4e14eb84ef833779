/*
 * Asset with voting settings: an enabled flag, a minimum level, a bucket base address, and regular
 * and dev data file names next to the useDevFileName flag.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Voting")]
    public class VotingConfig : SO
    {
        public bool enabled = true;
        
        public int minLevel = 6;
        
        public bool useDevFileName = true;

        public string bucketUrl = "https://voting-bucket.example/";
        
        public string dataFileName = "VotingData.json";
        
        public string dataDevFileName = "DEV_VotingData.json";
    }
}
