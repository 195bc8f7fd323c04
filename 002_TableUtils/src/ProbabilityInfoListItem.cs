/*
 * Fills one section of a probability popup with a title, an optional description and one
 * ProbabilityInfoTableRow per outcome. Without interrupt rewards, Init copies precomputed groups
 * from the ProbabilityInfo table, and Init2 derives rates from the passed random box groups' drop
 * weights. With interrupt rewards, both build a weight for each rarity and evolve grade key from
 * the Hero rewards' filters. They multiply in the global HeroConfigInfo weights and then each
 * reward's own multipliers, and show each weight divided by their sum. The description then counts
 * matching heroes per rarity. Rows are appended to TableRowContainer, and nothing here removes
 * rows from an earlier call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using SimpleJSON;
using UniRx;

public class ProbabilityInfoListItem : CustomLayoutItem
{
    /// <summary>
    /// Template cloned for every displayed line and parented under TableRowContainer.
    /// </summary>
    public ProbabilityInfoTableRow PrefabProbabilityInfoTableRow;
    public CustomText TitleText;
    public Transform TableRowContainer;
    public CustomText DescText;

    public ProbabilityInfoListItem() { }

    /// <summary>
    /// The ProbabilityInfo row is looked up in both branches, but with interrupt rewards it only
    /// supplies the fallback title.
    /// </summary>
    public void Init(ProbabilityInfoPopup.Data data, bool bShowTitle)
    {
        var strProbabilityInfoIndex = data.ProbabilityInfoIndex;
        var strTitle = data.Title;
        var interruptRewards = data.InterruptRewards;

        var jProbabilityInfo = TableUtils.Tables.ProbabilityInfo.Get(strProbabilityInfoIndex);
        // A caller-given title wins; the table's Title is read only when the title will be shown
        // and none was passed.
        if (bShowTitle && string.IsNullOrEmpty(strTitle))
        {
            strTitle = jProbabilityInfo["Title"].Value;
        }

        TitleText.SetText(strTitle);
        TitleText.SetActive(bShowTitle);

        // Null and empty lists both take the table path, where the rows and description come
        // straight from the ProbabilityInfo entry.
        if (interruptRewards == null || interruptRewards.Count == 0)
        {
            DescText.SetText(jProbabilityInfo["Desc"]);
            // The description is hidden when the table entry has no Desc text.
            DescText.SetActive(!string.IsNullOrEmpty(DescText.text));

            // Each ProbabilityGroups element becomes one row showing its own Name and Probability;
            // no weights are summed on this path.
            foreach (var jProbabilityGroupInfo in jProbabilityInfo["ProbabilityGroups"].AsArray)
            {
                var probabilityInfoTableRow = GameObject.Instantiate<ProbabilityInfoTableRow>(this.PrefabProbabilityInfoTableRow, this.TableRowContainer);
                probabilityInfoTableRow.Init(jProbabilityGroupInfo);
                probabilityInfoTableRow.SetActive(true);
            }
        }
        else
        {
            // Maps keys of the form rarity_evolveGrade to a running product of weights; every key
            // starts at 1 and is only multiplied afterwards.
            Dictionary<string, float> dropWeights = new Dictionary<string, float>();

            // Reads and writes through the indexer, so it must only be called with keys already
            // present; every call site passes keys taken from dropWeights itself.
            Action<string, float> multiplyDropWeight = (rarityEvolveGrade, localDropWeight) => {
                dropWeights[rarityEvolveGrade] *= localDropWeight;
            };


            // Every enum rarity is paired with evolve grades 1 to 6, so a rarity R yields R_1
            // through R_6; the filters below only narrow this list.
            List<string> validRarityEvolveGrades = new List<string>();
            Util.GetEnumList<MyEnum.HeroRarityType>().ForEach((rarity) => {
                for(int evolveGrade = 1; evolveGrade <= 6; evolveGrade++)
                {
                    string rarityEvolveGrade = $"{rarity}_{evolveGrade}";
                    validRarityEvolveGrades.Add(rarityEvolveGrade);
                }
            });

            List<string> rarityEvolveGrades = new List<string>();
            // First pass decides which keys exist: each Hero reward starts from the full list,
            // keeps only what its filter allows, and its kept keys are unioned into dropWeights.
            for (int i = 0; i < interruptRewards.Count; i++)
            {
                // Resetting per reward keeps one reward's filtering from narrowing the next
                // reward's candidates.
                rarityEvolveGrades.Clear();
                rarityEvolveGrades.AddRange(validRarityEvolveGrades);
                var interruptReward = interruptRewards[i];

                if (interruptReward["Type"].Value != "Hero")
                {
                    continue;
                }

                var filter = interruptReward["Filter"];
                // Rarity filtering is a string prefix test, so a key survives when it starts with
                // any listed rarity name; with no Rarity filter every rarity is kept.
                if (filter.ContainsKey("Rarity"))
                {
                    var rarities = filter["Rarity"].AsArray.GetAsList().Select((v) => v.Value).ToList();
                    rarityEvolveGrades = rarityEvolveGrades.Where((rarityEvolveGrade) => rarities.Any((rarity) => rarityEvolveGrade.StartsWith(rarity))).ToList();
                }

                // Evolve grade filtering tests the suffix with the underscore included, so a
                // listed grade 2 keeps R_2 and drops R_1 and R_3 through R_6.
                if (filter.ContainsKey("EvolveGrade"))
                {
                    var evolveGrades = filter["EvolveGrade"].AsArray.GetAsList().Select((v) => v.Value).ToList();
                    rarityEvolveGrades = rarityEvolveGrades.Where((rarityEvolveGrade) => evolveGrades.Any((evolveGrade) => rarityEvolveGrade.EndsWith("_" + evolveGrade))).ToList();
                }
                
                // A key selected by several rewards is added once with weight 1, so duplicates do
                // not raise its starting weight.
                rarityEvolveGrades.ForEach((rarityEvolveGrade) => {
                    if(dropWeights.ContainsKey(rarityEvolveGrade) == false)
                    {
                        dropWeights.Add(rarityEvolveGrade, 1);
                    }
                });
            }

            // Global per-rarity weights from HeroConfigInfo multiply every collected key starting
            // with that rarity; rarities with no collected keys have no effect.
            foreach(KeyValuePair<string, JSONNode> kvp in TableUtils.Tables.HeroConfigInfo.GetJson("HeroRarityWeights").AsObject.GetAsDictionary())
            {
                var rarity = kvp.Key;
                var dropWeight = kvp.Value.AsFloat;
                // The ToList copy lets the callback write into dropWeights without altering the
                // sequence being enumerated.
                dropWeights.Keys.Where((rarityEvolveGrade) => rarityEvolveGrade.StartsWith(rarity)).ToList().ForEach((rarityEvolveGrade) => {
                    multiplyDropWeight(rarityEvolveGrade, dropWeight);
                });
            }

            // Global per-grade weights are applied the same way, matched by the
            // underscore-and-grade suffix.
            foreach (KeyValuePair<string, JSONNode> kvp in TableUtils.Tables.HeroConfigInfo.GetJson("HeroEvolveGradeWeights").AsObject.GetAsDictionary())
            {
                var evolveGrade = kvp.Key;
                var dropWeight = kvp.Value.AsFloat;
                dropWeights.Keys.Where((rarityEvolveGrade) => rarityEvolveGrade.EndsWith("_" + evolveGrade)).ToList().ForEach((rarityEvolveGrade) => {
                    multiplyDropWeight(rarityEvolveGrade, dropWeight);
                });
            }

            // Second pass applies each Hero reward's own multipliers after the global ones; since
            // every step multiplies, the order does not change the final weights.
            for (int i = 0; i < interruptRewards.Count; i++)
            {
                var interruptReward = interruptRewards[i];
                if (interruptReward["Type"].Value != "Hero")
                {
                    continue;
                }

                // DropWeight scales every collected key, including keys this reward's filter did
                // not select; scaling all keys by one factor leaves their shares of the total
                // unchanged.
                if(interruptReward.ContainsKey("DropWeight"))
                {
                    dropWeights.Keys.ToList().ForEach((rarityEvolveGrade) => {
                        multiplyDropWeight(rarityEvolveGrade, interruptReward["DropWeight"].AsFloat);
                    });
                }

                // WeightMultiplier is read for both a Rarity object and an EvolveGrade object,
                // matched by prefix and suffix as in the global step.
                if (interruptReward.ContainsKey("WeightMultiplier"))
                {
                    var weightMultiplier = interruptReward["WeightMultiplier"];
                    foreach (KeyValuePair<string, JSONNode> kvp in weightMultiplier["Rarity"].AsObject.GetAsDictionary())
                    {
                        var rarity = kvp.Key;
                        var dropWeight = kvp.Value.AsFloat;
                        dropWeights.Keys.Where((rarityEvolveGrade) => rarityEvolveGrade.StartsWith(rarity)).ToList().ForEach((rarityEvolveGrade) => {
                            multiplyDropWeight(rarityEvolveGrade, dropWeight);
                        });
                    }

                    foreach (KeyValuePair<string, JSONNode> kvp in weightMultiplier["EvolveGrade"].AsObject.GetAsDictionary())
                    {
                        var evolveGrade = kvp.Key;
                        var dropWeight = kvp.Value.AsFloat;
                        dropWeights.Keys.Where((rarityEvolveGrade) => rarityEvolveGrade.EndsWith("_" + evolveGrade)).ToList().ForEach((rarityEvolveGrade) => {
                            multiplyDropWeight(rarityEvolveGrade, dropWeight);
                        });
                    }
                }
            }

            // Example: keys R_1 and R_2 with final weights 1 and 3 give a total of 4, so the rows
            // get 0.25 and 0.75, which ProbabilityInfoTableRow renders as 25% and 75%.
            var totalDropWeight = dropWeights.Values.Sum();
            foreach (KeyValuePair<string, float> kvp in dropWeights)
            {
                // The key is prefixed with Hero_ and the row translates the resulting name.
                var name = $"Hero_{kvp.Key}";
                var dropWeight = kvp.Value;

                var rate = dropWeight / totalDropWeight;

                var probabilityInfoTableRow = GameObject.Instantiate<ProbabilityInfoTableRow>(this.PrefabProbabilityInfoTableRow, this.TableRowContainer);
                probabilityInfoTableRow.Init(name, rate);
                probabilityInfoTableRow.SetActive(true);
            }

            // One description line per rarity that has at least one collected key, in enum order.
            var descriptions = new List<string>();
            Util.GetEnumList<MyEnum.HeroRarityType>().ForEach((rarity) => {
                if(dropWeights.Keys.Any((rarityEvolveGrade) => rarityEvolveGrade.StartsWith($"{rarity}")))
                {
                    // Counts the HeroInfo rows of this rarity whose RewardType appears in the
                    // Filter.RewardType list of the first interrupt reward.
                    var heroInfoList = TableUtils.Tables.HeroInfo.GetTable().Childs.ToList();
                    heroInfoList = heroInfoList.Where((heroInfo) => heroInfo["Rarity"].Value == rarity.ToString()).ToList();
                    heroInfoList = heroInfoList.Where((heroInfo) => interruptRewards[0]["Filter"]["RewardType"].AsArray.GetAsList().Select((v) => v.Value).Contains(heroInfo["RewardType"].Value) == true).ToList();

                    // The doubled braces survive interpolation, so the translated key is the
                    // rarity-specific template in single braces, filled with the hero count.
                    descriptions.Add(CustomText.translateTextWithParams($"{{ProbabilityInterruptRewardDesc_{rarity}}}", heroInfoList.Count));
                }
            });

            // Lines are joined with newlines; when there are none the text is empty and the
            // description is hidden.
            DescText.SetText(string.Join("\n", descriptions.ToArray()));
            DescText.SetActive(!string.IsNullOrEmpty(DescText.text));
        }
    }

    /// <summary>
    /// Differs from Init only in the branch without interrupt rewards, and in showing data.Title as
    /// given, with no table fallback for an empty title.
    /// </summary>
    public void Init2(ProbabilityInfoPopup.Data data, bool bShowTitle)
    {
        var strTitle = data.Title;
        var interruptRewards = data.InterruptRewards;
        var jRandomBoxGroups = data.RandomBoxGroups;

        TitleText.SetText(strTitle);
        TitleText.SetActive(bShowTitle);

        if (interruptRewards == null || interruptRewards.Count == 0)
        {
            // The description is cleared, so it is always hidden on this path.
            DescText.SetText(string.Empty);
            DescText.SetActive(!string.IsNullOrEmpty(DescText.text));

            // Each group's rate is its DropWeight over the summed DropWeight, e.g. weights 1, 1
            // and 2 give 0.25, 0.25 and 0.5; rows are labelled with the group's GroupIndex.
            var totalDropWeight = jRandomBoxGroups.AsArray.GetAsList().Sum((group) => group["DropWeight"].AsFloat);
            foreach (var jRandomBoxGroup in data.RandomBoxGroups.AsArray)
            {
                var probabilityInfoTableRow = GameObject.Instantiate<ProbabilityInfoTableRow>(this.PrefabProbabilityInfoTableRow, this.TableRowContainer);
                probabilityInfoTableRow.Init(jRandomBoxGroup["GroupIndex"].Value, jRandomBoxGroup["DropWeight"].AsFloat / totalDropWeight);
                probabilityInfoTableRow.SetActive(true);
            }
        }
        else
        {
            // From here the calculation matches the interrupt reward branch of Init step for step.
            Dictionary<string, float> dropWeights = new Dictionary<string, float>();

            Action<string, float> multiplyDropWeight = (rarityEvolveGrade, localDropWeight) => {
                dropWeights[rarityEvolveGrade] *= localDropWeight;
            };


            List<string> validRarityEvolveGrades = new List<string>();
            Util.GetEnumList<MyEnum.HeroRarityType>().ForEach((rarity) => {
                for (int evolveGrade = 1; evolveGrade <= 6; evolveGrade++)
                {
                    string rarityEvolveGrade = $"{rarity}_{evolveGrade}";
                    validRarityEvolveGrades.Add(rarityEvolveGrade);
                }
            });

            List<string> rarityEvolveGrades = new List<string>();
            for (int i = 0; i < interruptRewards.Count; i++)
            {
                rarityEvolveGrades.Clear();
                rarityEvolveGrades.AddRange(validRarityEvolveGrades);
                var interruptReward = interruptRewards[i];

                if (interruptReward["Type"].Value != "Hero")
                {
                    continue;
                }

                var filter = interruptReward["Filter"];
                if (filter.ContainsKey("Rarity"))
                {
                    var rarities = filter["Rarity"].AsArray.GetAsList().Select((v) => v.Value).ToList();
                    rarityEvolveGrades = rarityEvolveGrades.Where((rarityEvolveGrade) => rarities.Any((rarity) => rarityEvolveGrade.StartsWith(rarity))).ToList();
                }

                if (filter.ContainsKey("EvolveGrade"))
                {
                    var evolveGrades = filter["EvolveGrade"].AsArray.GetAsList().Select((v) => v.Value).ToList();
                    rarityEvolveGrades = rarityEvolveGrades.Where((rarityEvolveGrade) => evolveGrades.Any((evolveGrade) => rarityEvolveGrade.EndsWith("_" + evolveGrade))).ToList();
                }

                rarityEvolveGrades.ForEach((rarityEvolveGrade) => {
                    if (dropWeights.ContainsKey(rarityEvolveGrade) == false)
                    {
                        dropWeights.Add(rarityEvolveGrade, 1);
                    }
                });
            }

            foreach (KeyValuePair<string, JSONNode> kvp in TableUtils.Tables.HeroConfigInfo.GetJson("HeroRarityWeights").AsObject.GetAsDictionary())
            {
                var rarity = kvp.Key;
                var dropWeight = kvp.Value.AsFloat;
                dropWeights.Keys.Where((rarityEvolveGrade) => rarityEvolveGrade.StartsWith(rarity)).ToList().ForEach((rarityEvolveGrade) => {
                    multiplyDropWeight(rarityEvolveGrade, dropWeight);
                });
            }

            foreach (KeyValuePair<string, JSONNode> kvp in TableUtils.Tables.HeroConfigInfo.GetJson("HeroEvolveGradeWeights").AsObject.GetAsDictionary())
            {
                var evolveGrade = kvp.Key;
                var dropWeight = kvp.Value.AsFloat;
                dropWeights.Keys.Where((rarityEvolveGrade) => rarityEvolveGrade.EndsWith("_" + evolveGrade)).ToList().ForEach((rarityEvolveGrade) => {
                    multiplyDropWeight(rarityEvolveGrade, dropWeight);
                });
            }

            for (int i = 0; i < interruptRewards.Count; i++)
            {
                var interruptReward = interruptRewards[i];
                if (interruptReward["Type"].Value != "Hero")
                {
                    continue;
                }

                if (interruptReward.ContainsKey("DropWeight"))
                {
                    dropWeights.Keys.ToList().ForEach((rarityEvolveGrade) => {
                        multiplyDropWeight(rarityEvolveGrade, interruptReward["DropWeight"].AsFloat);
                    });
                }

                if (interruptReward.ContainsKey("WeightMultiplier"))
                {
                    var weightMultiplier = interruptReward["WeightMultiplier"];
                    foreach (KeyValuePair<string, JSONNode> kvp in weightMultiplier["Rarity"].AsObject.GetAsDictionary())
                    {
                        var rarity = kvp.Key;
                        var dropWeight = kvp.Value.AsFloat;
                        dropWeights.Keys.Where((rarityEvolveGrade) => rarityEvolveGrade.StartsWith(rarity)).ToList().ForEach((rarityEvolveGrade) => {
                            multiplyDropWeight(rarityEvolveGrade, dropWeight);
                        });
                    }

                    foreach (KeyValuePair<string, JSONNode> kvp in weightMultiplier["EvolveGrade"].AsObject.GetAsDictionary())
                    {
                        var evolveGrade = kvp.Key;
                        var dropWeight = kvp.Value.AsFloat;
                        dropWeights.Keys.Where((rarityEvolveGrade) => rarityEvolveGrade.EndsWith("_" + evolveGrade)).ToList().ForEach((rarityEvolveGrade) => {
                            multiplyDropWeight(rarityEvolveGrade, dropWeight);
                        });
                    }
                }
            }

            var totalDropWeight = dropWeights.Values.Sum();
            foreach (KeyValuePair<string, float> kvp in dropWeights)
            {
                var name = $"Hero_{kvp.Key}";
                var dropWeight = kvp.Value;

                var rate = dropWeight / totalDropWeight;

                var probabilityInfoTableRow = GameObject.Instantiate<ProbabilityInfoTableRow>(this.PrefabProbabilityInfoTableRow, this.TableRowContainer);
                probabilityInfoTableRow.Init(name, rate);
                probabilityInfoTableRow.SetActive(true);
            }

            var descriptions = new List<string>();
            Util.GetEnumList<MyEnum.HeroRarityType>().ForEach((rarity) => {
                if (dropWeights.Keys.Any((rarityEvolveGrade) => rarityEvolveGrade.StartsWith($"{rarity}")))
                {
                    var heroInfoList = TableUtils.Tables.HeroInfo.GetTable().Childs.ToList();
                    heroInfoList = heroInfoList.Where((heroInfo) => heroInfo["Rarity"].Value == rarity.ToString()).ToList();
                    heroInfoList = heroInfoList.Where((heroInfo) => interruptRewards[0]["Filter"]["RewardType"].AsArray.GetAsList().Select((v) => v.Value).Contains(heroInfo["RewardType"].Value) == true).ToList();

                    descriptions.Add(CustomText.translateTextWithParams($"{{ProbabilityInterruptRewardDesc_{rarity}}}", heroInfoList.Count));
                }
            });

            DescText.SetText(string.Join("\n", descriptions.ToArray()));
            DescText.SetActive(!string.IsNullOrEmpty(DescText.text));
        }
    }
}
