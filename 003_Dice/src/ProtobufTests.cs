/*
 * Checks that the client's serializer model can carry several DTOs through a round trip without
 * losing data. The model is made once, by loading the type Dice.Client.Serializers from the
 * assembly of the same name, and every case shares it. Each sample object is passed with the model
 * to TestAuthentication.RoundTrip, and the result's fields are asserted against the values put in.
 * The cases cover dates, an enum, a generic response wrapper, a string map, friend lists and a
 * list of lists of rolls. Reaching the end calls Pass.
 */
using UnityEngine;
using System.Collections;
using ProtoBuf.Meta;
using System;
using TorneVik.Common;
using System.Collections.Generic;
using TorneVik.Dice.Common;

public class ProtobufTests : MonoBehaviour
{
    // Use this for initialization
    IEnumerator Start ()
    {
        yield return null;

        // Activator.CreateInstance with an assembly name and a type name returns an ObjectHandle,
        // and Unwrap yields the instance. The explicit cast throws InvalidCastException unless
        // that type derives from protobuf-net's TypeModel.
        TypeModel model = (TypeModel)Activator.CreateInstance("Dice.Client.Serializers", "Dice.Client.Serializers").Unwrap();

        // DateTime equality compares ticks only, so the ValidTo check needs the full local time,
        // sub-millisecond part included, to come back; a differing Kind would not fail it.
        DateTime d = DateTime.Now;

        AchievementWithProgress testAchievement = new AchievementWithProgress()
        {
            MetricProgress = 10L,
            Status = AchievementStatus.Incomplete,
            ValidTo = d
        };

        AchievementWithProgress restoredAchievement = TestAuthentication.RoundTrip(model, testAchievement);

        IntegrationTest.Assert (restoredAchievement != null, "Restored null achievement!");
        IntegrationTest.Assert (restoredAchievement.MetricProgress == 10L, "Failed to roundtrip MetricProgress!");
        IntegrationTest.Assert (restoredAchievement.Status == AchievementStatus.Incomplete, "Failed to roundtrip Status!");
        IntegrationTest.Assert (restoredAchievement.ValidTo == d, "Failed to roundtrip ValidTo!");

        // Wraps a concrete UserLoginResponse in the generic Response, checking that Data comes
        // back as that type with its strings and bool intact.
        var testObject = new Response<UserLoginResponse>
        {
            Data = new UserLoginResponse
            {
                Email = "tester@mail.example",
                ShowAds = true,
                SecretKey = "shhh"
            }
        };

        var restored = TestAuthentication.RoundTrip(model, testObject);

        IntegrationTest.Assert (restored != null, "Restored null!");
        IntegrationTest.Assert (restored.Data != null, "Restored with null data!");
        IntegrationTest.Assert (restored.Data.Email != null, "Restored with null Email!");
        IntegrationTest.Assert (restored.Data.SecretKey != null, "Restored with null SecretKey!");
        IntegrationTest.Assert (restored.Data.Email == testObject.Data.Email, "Restored with email of [" + restored.Data.Email + "] instead of [" + testObject.Data.Email + "]!");
        IntegrationTest.Assert (restored.Data.ShowAds == testObject.Data.ShowAds, "Restored with ShowAds of [" + restored.Data.ShowAds + "] instead of [" + testObject.Data.ShowAds + "]!");
        IntegrationTest.Assert (restored.Data.SecretKey == testObject.Data.SecretKey, "Restored with SecretKey of [" + restored.Data.SecretKey + "] instead of [" + testObject.Data.SecretKey + "]!");

        // The Settings initializer has no new: it calls Add on the collection the
        // SettingGetResponse constructor already made, so Settings must be non-null after
        // construction or this line throws.
        var origSettingsResponse = new Response<SettingGetResponse>
        {
            Data = new SettingGetResponse
            {
                Settings =
                    {
                        {"foo", "bar"},
                        {"foo2", "bar2"}
                    }
            }
        };

        var restoreSettingsResponse = TestAuthentication.RoundTrip(model, origSettingsResponse);

        IntegrationTest.Assert (restoreSettingsResponse != null, "Restored Settings response was null!");
        IntegrationTest.Assert (restoreSettingsResponse.Data != null, "Restored Settings data was null!");
        IntegrationTest.Assert (restoreSettingsResponse.Data.Settings != null, "Restored SettingsResponse Settings was null!");
        IntegrationTest.Assert (restoreSettingsResponse.Data.Settings.ContainsKey("foo"), "Restored SettingsResponse Settings was missing data!");
        IntegrationTest.Assert (restoreSettingsResponse.Data.Settings["foo"] == "bar", "Restored SettingsResponse Settings had bad data!");

        var friendDto = new FriendDto()
        {
            FacebookName = "Henry",
            FacebookUid = 1L,
            UserId = 1,
            EquippedVanityItems = new EquippedVanityItems(),
            PictureUrlLarge = "ghaf",
            LastActiveDate = DateTime.UtcNow
        };

        // The friend DTO mixes a long id, an int id, a nested object and a UTC date; this case
        // passes when RoundTrip returns a non-null friend.
        var restoredFriendDto = TestAuthentication.RoundTrip(model, friendDto);
        IntegrationTest.Assert(restoredFriendDto != null, "Restored friend response was null!");

        // Nests one friend and one invitable friend inside the generic response wrapper; this case
        // passes when the result and its Data are non-null.
        var flResponse = new Response<FriendListResponse>
        {
            Data = new FriendListResponse
            {
                Friends = new List<FriendDto>{ new FriendDto()
                        {
                            FacebookName = "Henry",
                            FacebookUid = 1L,
                            UserId = 1,
                            EquippedVanityItems = new EquippedVanityItems(),
                            PictureUrlLarge = "ghaf",
                            LastActiveDate = DateTime.UtcNow
                        }}, 
                InvitableFriends = new List<InvitableFriendDto>{ new InvitableFriendDto
                        {
                            InviteToken = "yaredaze"
                        }}
            }
        };
        var restoredDto = TestAuthentication.RoundTrip(model, flResponse);

        IntegrationTest.Assert(restoredDto != null, "Restored friend response was null!");
        IntegrationTest.Assert(restoredDto.Data != null, "Restored friend friendlistresponse data was null!");
        // Rolls is a list of lists: two inner lists of two rolls each, holding dice 1, 2 and 3, 4.
        var turnCreateRequest = new TurnCreateRequest
        {
            GameId = "10",
            Rolls = new List<List<Roll>>()
        };
        
        turnCreateRequest.Rolls.Add(new List<Roll>());
        turnCreateRequest.Rolls.Add(new List<Roll>());
        
        turnCreateRequest.Rolls[0].Add(new Roll {Die = 1});
        turnCreateRequest.Rolls[0].Add(new Roll {Die = 2});
        turnCreateRequest.Rolls[1].Add(new Roll {Die = 3});
        turnCreateRequest.Rolls[1].Add(new Roll {Die = 4});

        var restoredTurnRequest = TestAuthentication.RoundTrip(model, turnCreateRequest);
        IntegrationTest.Assert(restoredTurnRequest != null, "Restored TurnCreateRequest was null");
        IntegrationTest.Assert(restoredTurnRequest.Rolls != null, "Restored TurnCreateRequest had null Rolls");
        IntegrationTest.Assert(restoredTurnRequest.GameId == "10", "Restored TurnCreateRequest had bad GameId");
        IntegrationTest.Assert(restoredTurnRequest.Rolls.Count == turnCreateRequest.Rolls.Count, "Restored TurnCreateRequest didn't have all Rolls");

        // Compares each inner list's count before its dice by position, so a result of [[1,2],[3]]
        // fails the count check for 1.
        for (int i = 0; i < turnCreateRequest.Rolls.Count; ++i)
        {
            IntegrationTest.Assert(restoredTurnRequest.Rolls[i].Count == turnCreateRequest.Rolls[i].Count, "Restored TurnCreateRequest didn't have all Rolls for " + i);
            for (int j = 0; j < turnCreateRequest.Rolls[i].Count; ++j)
            {
                IntegrationTest.Assert(restoredTurnRequest.Rolls[i][j].Die == turnCreateRequest.Rolls[i][j].Die, "Restored TurnCreateRequest didn't have all Rolls for " + i + "," + j);
            }
        }

        // DateTime.Now carries full ticks, so NextChallengeAvailable must keep full precision to
        // match.
        var bossChallenge = new BossChallengeDto
        {
            BossKey = "foo",
            NextChallengeAvailable = DateTime.Now
        };
        var restoredBoss = TestAuthentication.RoundTrip(model, bossChallenge);
        
        IntegrationTest.Assert(restoredBoss.BossKey == bossChallenge.BossKey, "BossKey should match");
        IntegrationTest.Assert(restoredBoss.NextChallengeAvailable == bossChallenge.NextChallengeAvailable, "NextChallengeAvailable should match");
        
        IntegrationTest.Pass ();
    }    
}
