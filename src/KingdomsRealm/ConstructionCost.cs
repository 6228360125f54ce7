/*
 * Holds a cost as seven integer resource amounts, with lookup and assignment by ResourceType, a
 * space-separated text round trip, and scaling and addition operators that return new instances.
 * The constructors go through SetResourceAmount, Deserialize or direct assignment. Serialize
 * writes the seven values in the same order that Deserialize reads them, so the two must change
 * together. UpgradeDetails adds a leading build-time word to that format, which its reader
 * constructor reads before handing the remaining words to the base parser.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    [Serializable]
    public class ConstructionCost
    {
        public int Gold;
        public int Silver;
        public int Food;
        public int Stone;
        public int Wood;
        public int CraftingMaterial;
        public int SilverBracelet;

        /// <summary>
        /// Reads the seven amounts from the reader at its current position; see Deserialize for
        /// what happens on malformed input.
        /// </summary>
        public ConstructionCost(TextReader reader)
        {
            Deserialize(reader);
        }

        public ConstructionCost()
        {
        }

        /// <summary>
        /// A resource type that SetResourceAmount does not map leaves every field at zero.
        /// </summary>
        public ConstructionCost(ResourceType type, int amount)
        {
            SetResourceAmount(type, amount);
        }

        /// <summary>
        /// If both types are the same, the second amount overwrites the first.
        /// </summary>
        public ConstructionCost(ResourceType type0, int amount0, ResourceType type1, int amount1)
        {
            SetResourceAmount(type0, amount0);
            SetResourceAmount(type1, amount1);
        }

        public ConstructionCost(int gold, int silver = 0, int food = 0, int stone = 0, int wood = 0, int craftingMaterial = 0, int silverBracelet = 0)
        {
            Gold = gold;
            Silver = silver;
            Food = food;
            Stone = stone;
            Wood = wood;
            CraftingMaterial = craftingMaterial;
            SilverBracelet = silverBracelet;
        }

        public virtual void Serialize(TextWriter writer)
        {
            // Every value, the last included, is followed by a space, so whatever is written next
            // to the same stream stays a separate word.
            writer.Write(Gold + " " + Silver + " " + Food + " " + Stone + " " + Wood + " " + CraftingMaterial + " " + SilverBracelet + " ");
        }

        public bool IsZero
        {
            get { return (Gold + Silver + Food + Stone + Wood + CraftingMaterial) == 0; }
        }
        
        /// <summary>
        /// Walks ResourceType values 0 through 13 and keeps only positive amounts; types Amount
        /// does not map report 0 and are dropped, as are zero or negative amounts.
        /// </summary>
        public List<KeyValuePair<ResourceType, int>> Items
        {
            get
            {
                List<KeyValuePair<ResourceType, int>> items = new List<KeyValuePair<ResourceType, int>>();
                for(int i = 0; i < 14; ++i)
                {
                    int amount = Amount((ResourceType)i);
                    if (amount > 0)
                        items.Add(new KeyValuePair<ResourceType, int>((ResourceType)i, amount));
                }
                return items;
            }
        }

        /// <summary>
        /// Useful for getting the amount of one resource; only the first resource requirement is returned.
        /// </summary>
        /// <param name="resource">The single resource that's being spent.</param>
        /// <returns>Amount of resource needed.</returns>
        public int SingleResourceCost(out ResourceType resource)
        {
            // Scans in ResourceType numeric order, so when several amounts are positive the
            // lowest-numbered type wins and the rest are ignored.
            for(int i = 0; i < 14; ++i)
            {
                int amount = Amount((ResourceType)i);
                if (amount > 0)
                {
                    resource = (ResourceType)i;
                    return amount;
                }
            }
            // With no positive amount the out value is ResourceType.Count and the result is 0, so
            // callers should check the return value before using the type.
            resource = ResourceType.Count;
            return 0;
        }

        public int Amount(ResourceType type)
        {
            switch(type)
            {
                case ResourceType.Gold:
                    return Gold;
                case ResourceType.Silver:
                    return Silver;
                case ResourceType.Food:
                    return Food;
                case ResourceType.Stone:
                    return Stone;
                case ResourceType.Wood:
                    return Wood;
                case ResourceType.CraftingMaterial:
                    return CraftingMaterial;
                case ResourceType.SilverBracelets:
                    return SilverBracelet;
                // Any type outside the seven mapped ones reads as costing nothing.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Overwrites one field; a type that is not in the switch is ignored and leaves the cost
        /// unchanged.
        /// </summary>
        public void SetResourceAmount(ResourceType type, int amount)
        {
            switch(type)
            {
                case ResourceType.Gold:
                    Gold = amount;
                    break;
                case ResourceType.Silver:
                    Silver = amount;
                    break;
                case ResourceType.Food:
                    Food = amount;
                    break;
                case ResourceType.Stone:
                    Stone = amount;
                    break;
                case ResourceType.Wood:
                    Wood = amount;
                    break;
                case ResourceType.CraftingMaterial:
                    CraftingMaterial = amount;
                    break;
                case ResourceType.SilverBracelets:
                    SilverBracelet = amount;
                    break;
            }
        }
        
        /// <summary>
        /// Reads seven words in Serialize's order. If a word is missing or not an integer, parsing
        /// stops there: fields read before it keep their new values, later ones keep whatever they
        /// held, and no exception reaches the caller.
        /// </summary>
        protected void Deserialize(TextReader reader)
        {
            try
            {
                Gold = int.Parse(ParsingHelpers.ReadWord(reader));
                Silver = int.Parse(ParsingHelpers.ReadWord(reader));
                Food = int.Parse(ParsingHelpers.ReadWord(reader));
                Stone = int.Parse(ParsingHelpers.ReadWord(reader));
                Wood = int.Parse(ParsingHelpers.ReadWord(reader));
                CraftingMaterial = int.Parse(ParsingHelpers.ReadWord(reader));
                SilverBracelet = int.Parse(ParsingHelpers.ReadWord(reader));
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Scales each field by the same factor and rounds with Math.Round's default to-even rule.
        /// Example: Gold 150 at 0.5 gives 75, but Gold 5 at 0.5 gives 2.5, which rounds to 2.
        /// </summary>
        public static ConstructionCost operator*(ConstructionCost lhs, float scalar)
        {
            return new ConstructionCost(
                (int)Math.Round((double)(lhs.Gold * scalar)),
                (int)Math.Round((double)(lhs.Silver * scalar)),
                (int)Math.Round((double)(lhs.Food * scalar)),
                (int)Math.Round((double)(lhs.Stone * scalar)),
                (int)Math.Round((double)(lhs.Wood * scalar)),
                (int)Math.Round((double)(lhs.CraftingMaterial * scalar)),
                (int)Math.Round((double)(lhs.SilverBracelet * scalar))
            );
        }

        /// <summary>
        /// Sums field by field into a new instance and leaves both operands unchanged.
        /// </summary>
        public static ConstructionCost operator+(ConstructionCost lhs, ConstructionCost rhs)
        {
            return new ConstructionCost(
                lhs.Gold + rhs.Gold,
                lhs.Silver + rhs.Silver,
                lhs.Food + rhs.Food,
                lhs.Stone + rhs.Stone,
                lhs.Wood + rhs.Wood,
                lhs.CraftingMaterial + rhs.CraftingMaterial,
                lhs.SilverBracelet + rhs.SilverBracelet
            );
        }
    }

    /// <summary>
    /// A cost plus a build time kept as text; its text form is the time word followed by the seven
    /// amounts.
    /// </summary>
    [Serializable]
    public class UpgradeDetails:ConstructionCost
    {
        /// <summary>
        /// The base parameterless constructor runs first, then the time word is read ahead of the
        /// amounts, which matches the order that Serialize writes.
        /// </summary>
        public UpgradeDetails(TextReader reader)
        {
            m_buildTime = ParsingHelpers.ReadWord(reader);
            Deserialize(reader);
        }

        public UpgradeDetails():base()
        {
            m_buildTime = "00:00";
        }

        public override void Serialize(TextWriter writer)
        {
            writer.Write(m_buildTime + " ");
            base.Serialize(writer);
        }

        /// <summary>
        /// Recomputed from the stored string on every read; the string has to be in a form that
        /// TimeHelpers.TimeToSeconds accepts.
        /// </summary>
        public int UpgradeSeconds
        {
            get {
                return TimeHelpers.TimeToSeconds(m_buildTime);
            }
        }

        public string m_buildTime;
    }
}
