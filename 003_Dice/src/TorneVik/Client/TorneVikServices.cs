using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ProtoBuf.Meta;
using TorneVik.Common;
using TorneVik.Dice.Common;
using UnityEngine;

namespace TorneVik.Client.Services
{
    /// <summary>Starts the client framework: transport settings, device info and the services.</summary>
    public static class TorneVikServices
    {
        static string _titanToken;

        public static bool IsInitialized { get; private set; }

        /// <summary>Whether the server's push channel is used (the game sets it from its version).</summary>
        public static bool IsPusherEnabled { get; set; }

        /// <summary>
        /// Sets up the transport (server URI, TypeModel, 503 wait), builds the device info, makes
        /// the services the game gets from CommonServiceFactory (UserService synchronously, with the
        /// stored or handed-over user) and raises TorneVikServicesInitializedEvent.
        /// </summary>
        public static void Initialize(Func<DeviceInfo> deviceInfo, string serverUri, TypeModel typeModel, MonoBehaviour host,
            int maxSecondsUntil503IsOffline = 40, DeviceUserDto deviceUser = null, int mobileFlags = 2)
        {
            NetworkService.BaseUri = serverUri;
            NetworkService.Model = typeModel;
            NetworkService.MaxSecondsUntil503IsOffline = maxSecondsUntil503IsOffline;
            ServiceRunner.Ensure(host);

            DeviceInfo.Instance = deviceInfo != null ? deviceInfo() : new DeviceInfo();
            DeviceInfo.Instance.MobileFlags = mobileFlags;
            DeviceInfo.Instance.Fidelity = mobileFlags == 1 ? FidelityType.Low : FidelityType.High;
            DeviceInfo.Instance.TitanToken = _titanToken;

            CommonServiceFactory.Register(new UserService(deviceUser));
            CommonServiceFactory.Register(new FeatureService());
            CommonServiceFactory.Register(new InventoryService());
            CommonServiceFactory.Register(new CommodityService<DiceCommodityDto>());
            CommonServiceFactory.Register<IJsonSerializer>(new JsonSerializer());

            IsInitialized = true;
            DomainEvents.Raise(new TorneVikServicesInitializedEvent());
        }

        /// <summary>The push service's device token, sent with the device info when a session opens.</summary>
        public static void SetTitanToken(string deviceToken)
        {
            _titanToken = deviceToken;
            if (DeviceInfo.Instance != null)
                DeviceInfo.Instance.TitanToken = deviceToken;
        }

        class JsonSerializer : IJsonSerializer
        {
            public Dictionary<string, object> DeserializeMetadata(string json)
            {
                return string.IsNullOrEmpty(json) ? new Dictionary<string, object>() : JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            }

            public string SerializeToString(object value)
            {
                return JsonConvert.SerializeObject(value);
            }
        }
    }
}
