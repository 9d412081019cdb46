using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TorneVik.Common;
using Dice.Client.Modules.Achievements;

/// <summary>
/// This class is used to create AchievementWithProgress filters for you, so that you don't have to create one every time
/// you want to find an achievement or list of achievements based on properties
/// </summary>
public class AwardsFilterBuilder
{
    /// <summary>
    /// A null field means that criterion is not applied.
    /// </summary>
    private AchievementType? _type;
    private AchievementScope? _scope;
    private AchievementStatus? _status;
    private AchievementTrackingMethod? _trackingMethod;
    private AchievementWithProgress _achievement;
    private string _metricWithoutPrefix;
    private AchievementGroup? _achievementGroup;

    /// <summary>
    /// Sets the achievement type to use when building the filter
    /// </summary>
    /// 
    /// <returns>Instance of this for method chaining</returns>
    /// <param name="type">Type of achievement to use in the filter operation</param>
    public AwardsFilterBuilder SetType(AchievementType type)
    {
        _type = type;
        return this;
    }

    /// <summary>
    /// Sets the achievement scope to use when building the filter
    /// </summary>
    /// 
    /// <returns>Instance of this for method chaining</returns>
    /// <param name="scope">Scope.</param>
    public AwardsFilterBuilder SetScope(AchievementScope scope)
    {
        _scope = scope;
        return this;
    }

    /// <summary>
    /// Sets the achievement status to use when building the filter
    /// </summary>
    /// 
    /// <returns>Instance of this for method chaining</returns>
    /// <param name="status">Status.</param>
    public AwardsFilterBuilder SetStatus(AchievementStatus? status)
    {
        _status = status;
        return this;
    }

    /// <summary>
    /// Sets the achievement TrackingMethod to use when building the filter
    /// </summary>
    /// <returns>Instance of this for method chaining</returns>
    /// <param name="trackingMethod">TrackingMethod.</param>
    public AwardsFilterBuilder SetTrackingMethod(AchievementTrackingMethod trackingMethod)
    {
        _trackingMethod = trackingMethod;
        return this;
    }

    /// <summary>
    /// Sets the AchievementMetric to use when building the filter
    /// </summary>
    /// 
    /// <returns>Instance of this for method chaining</returns>
    /// <param name="metricWithoutPrefix">Achievement metric without its prefix.</param>
    public AwardsFilterBuilder SetMetricWithoutPrefix(string metricWithoutPrefix)
    {
        _metricWithoutPrefix = metricWithoutPrefix;
        return this;
    }

    /// <summary>
    /// Sets a specific achievement to check for in the filter
    /// </summary>
    /// 
    /// <returns>Instance of this for method chaining</returns>
    /// <param name="achievement">Achievement.</param>
    public AwardsFilterBuilder SetAchievement(AchievementWithProgress achievement)
    {
        _achievement = achievement;
        return this;
    }

    /// <summary>
    /// Sets a specific achievement group to check for in the filter
    /// </summary>
    ///
    /// <returns>Instance of this for method chaining</returns>
    /// <param name="achievementGroup">Achievement group.</param>
    public AwardsFilterBuilder SetAchievementGroup(AchievementGroup achievementGroup)
    {
        _achievementGroup = achievementGroup;
        return this;
    }

    /// <summary>
    /// Returns a allow list of achievements based on the criteria given
    /// </summary>
    /// 
    ///<returns>List of AchievementWithProgress</returns>
    ///<param name="responseDto">Response dto.</param>
    public List<AchievementWithProgress> Filter(AchievementGetResponse responseDto) {
        var goodAchievements = new List<AchievementWithProgress>();

        //if the achievements list is null or empty, return the empty list
        if (responseDto == null || responseDto.Achievements.IsNullOrEmpty())
        {
            return goodAchievements;
        }

        //at this point, we know we have some achievements, so set up the first dictionary to build on
        var toUse = new Dictionary<AchievementScope, Dictionary<AchievementType, List<AchievementWithProgress>>>();

        //if the scope has a value, create the second dictionary (the dictionary before the list) based on that scope
        if (_scope != null)
        {
            // A scope that is not a key, or a key with a null value, just leaves
            // toUse empty.
            Dictionary<AchievementType, List<AchievementWithProgress>> scoped;
            if (responseDto.Achievements.TryGetValue(_scope.Value, out scoped) && scoped != null) {
                toUse.Add(_scope.Value, scoped);
            }
        } else {
            // No copy is made: toUse is the response's own dictionary, but it is only read below.
            toUse = responseDto.Achievements;
        }


        //everything else is of an unknown length

        //in the case of null type, build the toItterate list of ALL achievements
        var toIterate = new List<AchievementWithProgress>();
        // Scope and type narrow the data here by dictionary key; the list filter below checks them
        // again per item.
        if (_type != null)
        {
            //if the type has a non-null value, add all the achievements of the specified type
            foreach (var collection in toUse.Values.NullSafeEnumerable())
            {
                //if there is no type corresponding to _type, does NOT overwrite and is skipped
                if(collection != null && collection.ContainsKey(_type.Value))
                {
                    List<AchievementWithProgress> achievements = null;
                    if(collection.TryGetValue(_type.Value, out achievements) && achievements != null) {
                        toIterate.AddRange(achievements);
                    }
                }
            }
        }
        else
        {
            //if the type value IS null, inlude all achievements of all types
            foreach (var dictionary in toUse.Values.NullSafeEnumerable())
            {
                // A null inner dictionary is skipped, as with the null check in the typed
                // branch.
                if (dictionary == null)
                {
                    continue;
                }
                foreach (var achievements in dictionary.Values.NullSafeEnumerable())
                {
                    if (achievements != null)
                    {
                        toIterate.AddRange(achievements);
                    }
                }
            }
        }
        
        //given the new list of achievements (with type, scope filter. applied if they were used) filter them out based on the other properties
        var newGoodAchivements = Filter(toIterate);

        return newGoodAchivements;
    }

    /// <summary>
    /// Given allow list of achievements, filter out the ones that don't match the criteria
    /// </summary>
    /// <returns>The filtered achievement list</returns>
    /// <param name="input">List of Achievements to filter against.</param>
    public List<AchievementWithProgress> Filter(List<AchievementWithProgress> input)
    {
        var goodAchievements = new List<AchievementWithProgress>();

        foreach (var achievement in input)
        {
            AchievementGroupMetadata metadata = null;
            // Metadata is parsed only when present; with none, the group check below passes the
            // achievement through.
            if(!string.IsNullOrEmpty(achievement.Metadata))
            {
                metadata = achievement.GetAchievementGroupMetaData();
            }

            //check the status
            if(_status != null && achievement.Status != _status)
            {
                //If we found a status but they don't match, throw it out
                continue;
            }

            //check the TrackingMethod
            if (_trackingMethod != null && achievement.TrackingMethod != _trackingMethod)
            {
                //If we found a TrackingMethod but they don't match, throw it out
                continue;
            }

            //check the metric
            if(_metricWithoutPrefix != null && _metricWithoutPrefix != GetMetricWithoutPrefix(achievement.Metric))
            {
                //if we found an achievement metric and it doesn't match, throw it out
                continue;
            }

            //check the type
            if(_type != null && achievement.Type != _type)
            {
                //If we found a type but they don't match, throw it out
                continue;
            }

            //check the scope
            if(_scope != null && achievement.Scope != _scope)
            {
                //if we found a scope but they don't match, throw it out
                continue;
            }

            //check the achievement
            if(_achievement != null && achievement != _achievement)
            {
                //if we find an achievement but they don't match, throw it out
                continue;
            }

            //check the achievement group
            if (_achievementGroup != null && metadata != null && !metadata.AchievementGroup.Equals(_achievementGroup))
            {
                //if we find an achievement group but they don't match, throw it out
                continue;
            }

            //if we made it passed all the checks, add the achivement to the filtered list
            goodAchievements.Add(achievement);
        }

        return goodAchievements;
    }

    /// <summary>
    /// Prunes the beginning of the achievement metric tag
    /// </summary>
    /// <returns>The metric without prefix</returns>
    /// <param name="metric">Achievement Metric.</param>
    public string GetMetricWithoutPrefix(string metric)
    {
        if(metric == null)
        {
            return null;
        }

        // Empty parts are dropped, so "a..b." gives "b"; a metric made only of dots returns the
        // metric unchanged.
        string[] parts = metric.Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
        return parts.Length > 0 ? parts[parts.Length-1] : metric;
    }

}
