using QuestPDF.Fluent;
using UnitsNet;

namespace FenneMex.Models;

public partial class BillOfMaterials
{
    public class BOMModel(Antenna antenna, IEnumerable<LineItem> lineItems)
    {
        #region Fields

        readonly IEnumerable<LineItem> rawLineItems = lineItems;

        #endregion

        #region Properties

        public Antenna Antenna { get; private set; } = antenna;
        /// <summary>
        /// Both properties rerun the packing on every access, so each read yields fresh line item
        /// objects.
        /// </summary>
        public IEnumerable<LineItem> LineItems => GroupByDescription(FirstFit());
        public IEnumerable<IGrouping<string, LineItem>> GroupedCutList => GroupByDescriptionAndCuts(FirstFit());

        #endregion

        #region Methods: NotShared

        /// <summary>
        /// Packs cuts into stock lengths by first fit per description: each single piece goes into
        /// the first bin with room, else opens a new bin. Items longer than one stock length are
        /// passed through unpacked.
        /// </summary>
        private IEnumerable<LineItem> FirstFit()
        {
            var results = new List<LineItem>();

            // Handle all cut items greater than the available unit cost: add each item to the results list as a new line item
            var oversizedItems = rawLineItems.Where(t => t.RequiredLength > t.UnitCost.UnitLength);
            results.AddRange(oversizedItems);
            
            var intermediateResults = new Dictionary<string, List<List<LineItem>>>();

            // Arrange cut item list into outer and inner lists
            // Outer list is instances of the item (e.g. Element1 x 4)
            // Inner list is the total length of all cuts that fit in a single unit of the inventory length (e.g. LargeBoom1 400+ 350 = 750)
            var ffdsToSort = rawLineItems.Where(t => t.RequiredLength <= t.UnitCost.UnitLength);

            var newDescriptionBins = from item in ffdsToSort
                where !intermediateResults.ContainsKey(item.Description)
                select new { item, outerList = new List<List<LineItem>>() };

            foreach (var entry in newDescriptionBins)
            {
                intermediateResults.Add(entry.item.Description, entry.outerList);
            }

            // Employ first fit principle
            foreach (var intermediateResult in intermediateResults)
            {
                foreach (var item in ffdsToSort.Where(t => t.Description == intermediateResult.Key))
                {
                    // Each quantity is expanded to single pieces so every piece is placed on its
                    // own.
                    for (var i = 0; i < item.Quantity; i++)
                    {
                        var foundSpot = false;
                        var oneOfCurrentItem = new LineItem(item.PartNumber, item.PartName, item.Description, item.Cuts, 1, item.UnitCost);
                        
                        // we now have a single item that we can process ethier into a new collection or into an existing collection

                        // loop through possible containers for the item
                        foreach (var currentItemToEvaluate in from itemCollection in intermediateResult.Value
                                 let itemCollectionTotalLength = Length.FromInches(itemCollection.Sum(t => t.RequiredLength.Value))
                                 where itemCollectionTotalLength + oneOfCurrentItem.RequiredLength <= itemCollection.First().UnitCost.UnitLength
                                 select itemCollection)
                        {
                            currentItemToEvaluate.Add(oneOfCurrentItem);
                            foundSpot = true;
                            break;
                        }

                        // if we did not find room then we need to create a new collection for this item.
                        if (!foundSpot)
                        {
                            var newItemCollection = new List<LineItem>() { oneOfCurrentItem };
                            intermediateResult.Value.Add(newItemCollection);
                        }
                    }
                }
            }

            var intermediateResultsListOfLists = new List<List<LineItem>>();
            intermediateResultsListOfLists.AddRange(from lists in intermediateResults from list in lists.Value select list);
            
            var intermediateResultsListOfFinishedLineItems = new List<LineItem>();
            // Every bin becomes one line item of quantity one whose cuts are all pieces packed
            // into that stock length.
            intermediateResultsListOfFinishedLineItems.AddRange
            (from x in intermediateResultsListOfLists
                select new LineItem(x.First().PartNumber,
                    x.First().PartName,
                    x.First().Description,
                    (from l in x from litem in l.Cuts select litem).ToList(),
                    1, x.First().UnitCost));

            results.AddRange(intermediateResultsListOfFinishedLineItems);
            return results;
        }
        
        private List<LineItem> GroupByDescription(IEnumerable<LineItem> lineItems)
        {
            // Group into Cut Lists - same lengths get combined
            var results = new List<LineItem>();

            // Merges items of one description into a single row; quantities add, while cuts and
            // unit cost come from the first item only. A cut longer than its stock keeps its own row.
            var lineItemsGroupedByDescription = from x in lineItems
                group x by (x.Description, x.ExceedsAvailableUnitLength) into g
                select new LineItem(g.First().PartNumber,
                    g.First().PartName,
                    g.First().Description,
                    g.First().Cuts,
                    g.Sum(s => s.Quantity), g.First().UnitCost);

            results.AddRange(lineItemsGroupedByDescription);

            return results;
        }

        private IEnumerable<IGrouping<string, LineItem>> GroupByDescriptionAndCuts(IEnumerable<LineItem> lineItems)
        {
            var results = new List<LineItem>();

            // Create a list of cuts with identical descriptions, identical cut lists, and identical unit costs
            var intermediateItems = GroupByCuts(lineItems);
            
            // Items are treated as matching when description, cut count and total length agree,
            // not the individual cut lengths; a result already present with the same key, quantity
            // and unit cost is not added again.
            results.AddRange(from intermediateItem in intermediateItems
                let items = intermediateItems.Where(item =>
                    item.Cuts.Count == intermediateItem.Cuts.Count &&
                    item.RequiredLength.CompareTo(intermediateItem.RequiredLength) == 0 &&
                    item.Description == intermediateItem.Description)
                select new
                { items, itemToAdd = new LineItem(items.First().PartNumber, items.First().PartName,
                items.First().Description,
                items.First().Cuts,
                items.Sum(x => x.Quantity), items.First().UnitCost)}
                into t
                let found = results.Where(result => result.Description == t.itemToAdd.Description && result.RequiredLength.CompareTo(t.itemToAdd.RequiredLength) == 0 && result.Cuts.Count == t.itemToAdd.Cuts.Count && result.Quantity == t.itemToAdd.Quantity && result.UnitCost == t.itemToAdd.UnitCost)
                where !found.Any()
                select t.itemToAdd);

            return results.GroupBy(item => item.Description).Select(grp => grp);
        }
        
        #endregion

        #region Building Methods

        /// <summary>
        /// Groups identical elements and their cut lists into single items to calculate total length / cost
        /// </summary>
        private IEnumerable<LineItem> GroupByCuts(IEnumerable<LineItem> lineItems)
        {
            var results = new List<LineItem>();

            var lineItemsGroupedByCuts = from x in lineItems
                group x by new { x.Cuts } into g
                select new LineItem(g.First().PartNumber,
                    g.First().PartName,
                    g.First().Description,
                    (from l in g from cuts in l.Cuts select cuts).ToList(),
                    g.Sum(s => s.Quantity),
                    g.First().UnitCost);

            results.AddRange(lineItemsGroupedByCuts);

            return results;
        }
        
        #endregion
    }
}
