/*
 * A WPF WebView2 control that, on construction, initializes its browser engine with a user data
 * folder under local application data, logging any failure to a file.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.IO;
using System.Text;
using Microsoft.Web.WebView2.Wpf;

namespace HTMLConverter
{
   public class CWebView : WebView2
   {
      private string appfolder;

      public CWebView()
      {
         var localAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
         this.appfolder = Path.Combine(localAppData, "HtmlToXamlConverter");
         // Setup is async void, so the constructor returns before initialization finishes.
         Setup();
      }

      public async void Setup()
      {
         try
         {
            var env = await CoreWebView2Environment.CreateAsync(null, appfolder);
            await EnsureCoreWebView2Async(env);
         }
         catch (Exception ex)
         {
            // The relative path resolves against the current working directory, and each failure
            // overwrites the previous message.
            File.WriteAllText("webview2-error.log", ex.Message, Encoding.UTF8);
         }
      }
   }
}
