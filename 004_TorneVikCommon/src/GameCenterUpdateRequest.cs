/*
 * Sends a player's id and name as a protobuf-net message that derives from Request.
 */
using System.ComponentModel.DataAnnotations;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class GameCenterUpdateRequest : Request
    {

        private string _playerId;

        /// <summary>
        /// PlayerId is GameCenter (iOS) specific identifier
        /// </summary>
        [Required]
        [ProtoMember(1)]
        public string PlayerId
        {
            get
            {
                return _playerId;
            }
            set
            {
                _playerId = value;
            }
        }

        private string _playerName;

        /// <summary>
        /// Required is a DataAnnotations marker that is checked only when a validator runs over the
        /// object; the setters themselves accept null or empty strings.
        /// </summary>
        [Required]
        [ProtoMember(2)]
        public string PlayerName
        {
            get
            {
                return _playerName;
            }
            set
            {
                _playerName = value;
            }
        }
    }
}
