/*
 * Static helpers that start an export by passing ExportManager a new request: a default one, one
 * for a single card, or one for a card set. The AndShow variants then queue a switch to the Export
 * screen through HistoryManager instead of changing screens directly. Each manager is fetched from
 * Core on every access.
 */
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.UI;
using CardCreator.UnityEvents;

namespace CardCreator.Utils
{
	public static class OutputUtils
	{
		private static ExportManager exportManager => Core.Get<ExportManager>();
		private static ScreenManager screenManager => Core.Get<ScreenManager>();
		private static HistoryManager historyManager => Core.Get<HistoryManager>();
		
		public static void RequestPrint()
		{
			exportManager.Initialize(new ExportManagerRequest());
		}
		
		public static void RequestPrint(CardInfo cardInfo)
		{
			exportManager.Initialize(new ExportManagerRequest(cardInfo));
		}
		
		public static void RequestPrint(CardSet cardSet)
		{
			exportManager.Initialize(new ExportManagerRequest(cardSet));
		}

		public static void RequestPrintAndShow()
		{
			exportManager.Initialize(new ExportManagerRequest());
			ShowOutputScreen();
		}
		
		public static void RequestPrintAndShow(CardInfo cardInfo)
		{
			exportManager.Initialize(new ExportManagerRequest(cardInfo));
			ShowOutputScreen();
		}
		
		public static void RequestPrintAndShow(CardSet cardSet)
		{
			exportManager.Initialize(new ExportManagerRequest(cardSet));
			ShowOutputScreen();
		}

		public static void ShowOutputScreen()
		{
			// The AndShow helpers initialize the export before queueing this screen change.
			historyManager.EnqueueAction(CommandCatalog.ShowScreen(ScreenType.Export), false);
		}
	}
}
