using System.ComponentModel;
using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// User behavior transfer object
    /// </summary>    
    [ProtoContract]
    public class UserBehaviorDto
    {
        /// <summary>
        /// Behavior name
        /// </summary>
        [ProtoMember(1)]
        public string Behavior { get; set; }
        /// <summary>
        /// Display name for this behavior
        /// </summary>
        [ProtoMember(2)]             
        public string DisplayName { get; set; }
        /// <summary>
        /// Description of this behavior's effect on gameplay
        /// </summary>
        [ProtoMember(3)]
        public string Description { get; set; }
        /// <summary>
        /// Image to be displayed when starting a new game
        /// </summary>        
        [ProtoMember(4)]             
        public string NewGameImage { get; set; }        
        /// <summary>
        /// Image to be displayed on the info modal on the main menu
        /// </summary>        
        [ProtoMember(5)]             
        public string MainMenuImage { get; set; }  
        /// <summary>
        /// Priority weight of this behavior
        /// </summary>
        [ProtoMember(6)]             
        public int Weight { get; set; }
        /// <summary>
        /// Users stats category tracked with this behavior
        /// </summary>
        [ProtoMember(7)]
        public string TrackingMetric { get; set; }
    }
}
