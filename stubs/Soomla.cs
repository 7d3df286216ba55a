// Stand-in for the Soomla store (Soomla.Store), the billing service: not the service, a plain
// replacement that answers unpaid. BuyItem makes no purchase and raises no event; only a test's
// own call sets paid, and then BuyItem raises OnMarketPurchase for the item.
using System;
using System.Collections.Generic;

namespace Soomla.Store{

	public class PurchasableVirtualItem{
		public string ItemId;
		public string ID;
	}
	
	public class StoreEvents{
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate{};
	}
	
	public class StoreInventory{
		public static bool paid;
		
		public static void BuyItem(string itemId){
			if(!paid){
				Console.WriteLine(@"store: purchase of "+itemId+@" not paid");
				return;
			}
			PurchasableVirtualItem item = new PurchasableVirtualItem();
			item.ItemId = itemId;
			item.ID = itemId;
			StoreEvents.OnMarketPurchase(item, string.Empty, new Dictionary<string, string>());
		}
	}
}
