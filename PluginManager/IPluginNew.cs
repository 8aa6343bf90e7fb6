using System.Threading;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace PluginManager
{
    /// <summary>
    /// Newer plugin contract that does not extend IPlugin, so one class can implement either
    /// interface or both. Its operations also receive the plugin name and a parameter list, which
    /// lets one implementation serve several named plugins. Its progress tuples carry a third int
    /// beyond the int and message of the older contract.
    /// </summary>
    public interface IPluginNew
   
    {
        /// <summary>
        /// defines template version.
        /// </summary>
        string getPluginTemplateVersion { get; }
        /// <summary>
        /// That is specific version (like release number) that plugin supports.
        /// </summary>
        string getCZversion { get; }
        /// <summary>
        /// That could be used for resolving conflicts - ane installing other plugins.
        /// </summary>
        int getPluginID { get; }
        /// <summary>
        /// That is specific EXE name that plugin supports.
        /// </summary>
        string getEXEname { get; }
        /// <summary>
        /// That is specific version of exe plugin supports.
        /// </summary>
        string getEXEversion { get; }
        /// <summary>
        /// Used to be set externaly - this could be used to read test ini files for new version of plugins
        /// For now to show a special instructions for certain candidate.
        /// </summary>
        string getInstallationInstructions { get; }
        /// <summary>
        /// Used in gui if one wants to use for certain plugins exceptions text instead of File operation (as file operations are used in plugins).
        /// </summary>
        string getInstallButtonLabel { get; }
        /// <summary>
        /// Used for unistall button text - should say uninstall.
        /// </summary>
        string getUnInstallButtonLabel { get; }
        /// <summary>
        /// Used for if one wish to have uninstall button  for exceptions.Should be string "File Verification".
        /// </summary>
        string getVerificationButtonLabel { get; }

        /// <summary>
        /// Flag exposed to the manager saying the plugin has external data, a bool added to the
        /// newer contract with no counterpart in IPlugin.
        /// </summary>
        bool getPluginHasExternalData {get;}

        /// <summary>
        /// Method to execute code here before installation.
        /// 
        /// should return 0 if passed
        /// Should return -1 if cancel - cancel and exit.
        /// Should return > 1 if cancel and give some message box with error code.
        /// 
        /// call plugin.doInstall(progress, cancellationTokenSource.Token,path).Result;
        /// </summary>
        /// <returns></returns>
        Task<int> doInstall(IProgress<Tuple<int, string, int>> progress, CancellationToken ct, string GameRootPath, string PluginName, List<string> PluginParameters);
        /// <summary>
        /// same as above.
        /// </summary>
        Task<int> doUnInstall(IProgress<Tuple<int, string, int>> progress, CancellationToken ct, string GameRootPath, string PluginName, List<string> PluginParameters);
        /// <summary>
        /// Method to do the verification if the plugin is installed.
        /// 
        /// should return tru if passed.
        /// </summary>
        /// <returns></returns>
        Task<bool> doVerification(IProgress<Tuple<int, string, int>> progress, CancellationToken ct, string GameRootPath, string PluginName, List<string> PluginParameters);



    }
}
