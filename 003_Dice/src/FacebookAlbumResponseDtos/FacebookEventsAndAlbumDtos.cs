/*
 * Declares three data-less domain events for Facebook connect, disconnect and cancel, plus
 * serializable holders for a query on the signed-in user's albums. The holders nest albums, their
 * photos, cover photo and paging cursors, and their field names match the names listed in the
 * query's fields parameter. Each timestamp property parses its raw string, converts it to UTC, and
 * falls back to NetworkService.ApproximateServerTime when the string is missing or unparseable.
 */
using TorneVik.Common;

public class FacebookConnectedEvent : IDomainEvent
{
    public FacebookConnectedEvent()
    { }
}

public class FacebookDisconnectedEvent : IDomainEvent
{
    public FacebookDisconnectedEvent()
    { }
}

public class FacebookCanceledEvent : IDomainEvent
{
    public FacebookCanceledEvent()
    { }
}

namespace FacebookAlbumResponseDtos
{
    using System;
    using System.Collections.Generic;
    using TorneVik.Client.Services;

    [Serializable]
    public class FacebookAlbumResponseDto
    {
        public static readonly string AlbumQueryEndpoint = "me/albums";

        /// <summary>
        /// Asks in one call for each album's update time, photos with their times and image URLs,
        /// photo count, name and cover photo.
        /// </summary>
        public static readonly Dictionary<string, string> AlbumQueryParameters = new Dictionary<string, string>
        {
            {"fields", "updated_time,photos{created_time,picture,source},count,name,cover_photo"}
        };

        public FacebookAlbumDto[] data;

        public FacebookPagingDto paging;

        public string Error;

        /// <summary>
        /// True when data is null or has zero length.
        /// </summary>
        public bool Empty{ get { return data == null || data.Length == 0; } }
    }

    [Serializable]
    public class FacebookAlbumDto
    {
        public string name = string.Empty;

        public string id = string.Empty;

        public FacebookPhotosDto photos;

        public int count;

        public FacebookCoverPhotoDto cover_photo;

        public string updated_time;

        public DateTime UpdatedTime
        {
            get
            {
                DateTime dateTime;
                // A string without an offset is taken as local time before conversion; a null
                // string fails to parse and yields the server-time estimate.
                return DateTime.TryParse(updated_time, out dateTime) ? dateTime.ToUniversalTime() : NetworkService.ApproximateServerTime;
            }
        }
    }

    [Serializable]
    public class FacebookCoverPhotoDto
    {
        public string id;

        public string created_time;

        public DateTime CreatedTime
        {
            get
            {
                DateTime dateTime;
                return DateTime.TryParse(created_time, out dateTime) ? dateTime.ToUniversalTime() : NetworkService.ApproximateServerTime;
            }
        }
    }

    [Serializable]
    public class FacebookPhotosDto
    {
        public FacebookPhotoDto[] data;

        public FacebookPagingDto paging;
    }

    [Serializable]
    public class FacebookPhotoDto
    {
        public string picture;

        public string source;

        public string id;

        public string created_time;

        public DateTime CreatedTime
        {
            get
            {
                DateTime dateTime;
                return DateTime.TryParse(created_time, out dateTime) ? dateTime.ToUniversalTime() : NetworkService.ApproximateServerTime;
            }
        }
    }

    [Serializable]
    public class FacebookPagingDto
    {
        public FacebookCursorsDto cursors;
    }

    [Serializable]
    public class FacebookCursorsDto
    {
        public string before;

        public string after;
    }
}
