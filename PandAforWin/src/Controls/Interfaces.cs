/*
 * Small capability contracts that controls implement: page refresh, synchronization, setting a
 * search word and CSV export.
 */
namespace PandA.Controls
{
    internal interface IUpdateable
    {
        void UpdatePage();
    }

    internal interface ISynchronizable
    {
        void Synchronize();
    }

    internal interface ISearchWord
    {
        void SetWord(string word);
    }

    internal interface ICsvExportable
    {
        void SaveAsCsv();
    }
}
