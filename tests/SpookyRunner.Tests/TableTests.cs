/*
 * Tests table loading with a table the test writes itself. WithTable points Resources.root at a
 * new temporary folder holding one CSV. It removes that path from Resources' private cache, found
 * through reflection, both before and after the action, so the test's file is read and the real
 * table loads again later. The culture test switches to de-DE, where the decimal separator is a
 * comma, to check that numbers are read the same in any culture.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TableTests : GameTest
{
    // Serves one table from a folder of the test's own while the action runs.
    static void WithTable(string strPath, string strText, Action action)
    {
        string strRoot = Resources.root;
        // s_kCache is private and static, so it is read through reflection. Static fields take a
        // null target.
        IDictionary kCache = (IDictionary)typeof(Resources).GetField("s_kCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Resources.root = Path.Combine(Path.GetTempPath(), "spooky-test-res-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(Resources.root, "Csv"));
        File.WriteAllText(Path.Combine(Resources.root, strPath + ".csv"), strText);
        // Without this eviction, a table already cached would be served in place of the test's
        // file.
        kCache.Remove(strPath);
        try { action(); }
        finally
        {
            // The finally block evicts the test's table, deletes the folder and puts the old root
            // back, even when an assertion fails.
            kCache.Remove(strPath);
            Directory.Delete(Resources.root, true);
            Resources.root = strRoot;
        }
    }

    [Fact]
    public void ALanguageRowWithoutItsLastTranslationLoads()
    {
        // The OK row ends with an empty Japanese field after its last ';'.
        WithTable("Csv/language", "id;Korean;English;Japanese\nOK;확인;OK;\nNO;아니;No;いいえ\n", () =>
        {
            Assert.Equal("OK", LanguageManager.GetInst().GetText("OK"));
            // The missing translation reads as an empty string, while a complete row returns its
            // text.
            Assert.Equal("", LanguageManager.GetInst().GetTextNation("OK", "Japanese"));
            Assert.Equal("いいえ", LanguageManager.GetInst().GetTextNation("NO", "Japanese"));
        });
    }

    [Fact]
    public void CharactersReadTheirGradeAndTheirPricesInAnyCulture()
    {
        CultureInfo kCulture = CultureInfo.CurrentCulture;
        // In de-DE, 0.99 is written as 0,99, so a price read with the current culture would come
        // out different.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(0.99f, CharManager.GetInst().GetCharInfo(101).GetPriceByGoogle());
            Assert.Equal(5, new CharacterOwn(CharManager.GetInst().GetCharInfo(100), 1, 0).GetMaxLevel());
        }
        finally { CultureInfo.CurrentCulture = kCulture; }
    }
}
