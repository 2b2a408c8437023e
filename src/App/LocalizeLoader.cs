/*
 * Loads localized text into the LocalizeManager's text mapper from pack files held in two
 * PackFileManager groups, one built-in and one downloaded. Initialize clears both groups' caches.
 * SetupBuiltin loads the built-in pack and then runs the shared mapper-driven load. SetupDownload
 * runs the same load on the download group. The load reads a "Mapper" file listing key and name
 * pairs, then fetches one language-specific file per pair and hands its text to the mapper under
 * that key.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlavan;
using AppDebug;
using DebugLog = AppDebug.DebugLog;


namespace App
{
	public class LocalizeLoader
	{
		public const string GROUP_LOCALIZE = "Localize";
        public const string GROUP_BUILTIN_LOCALIZE = "BILocalize";

        private const string PACK_FILE_NAME = "LLKMA5S4IENAL42AI41HRTXM07";


        public static void Initialize()
		{
			// Clears any cached data in both groups so later setup calls do not reuse stale
			// entries.
			var pfm = Singleton<PackFileManager>.GetInstance( true );
			pfm.ClearCacheGroup( GROUP_LOCALIZE );
			pfm.ClearCacheGroup( GROUP_BUILTIN_LOCALIZE );
		}


        public static EnhancedEnumerator SetupBuiltin()
        {
            // The pack load is added before LoadFromMapper so the mapper file is available in the
            // group when it is read.
            return CoroutineManager.BeginSerializer()

                .Add( Singleton<PackFileManager>.GetInstance( true ).LoadSetupFromInner( GROUP_BUILTIN_LOCALIZE, new string[]{ PACK_FILE_NAME }, null, PackFileManager.PackFileStorage.ResourcesAsyncSync ) )
                .Add( LoadFromMapper( GROUP_BUILTIN_LOCALIZE ) )
                .GetEnumerator();
        }


        private const string MAPPER_NAME = "Mapper";
			
		private static EnhancedEnumerator loadMapper( string group )
		{
			return ( Singleton<PackFileManager>.GetInstance( true ).GetDataFromFileId( group, MAPPER_NAME ) );
		}
		
        private static EnhancedEnumerator loadData( string group, string localizedType, string name )
		{
            // Builds the file id as "<language>/<name>"; with language code "en" and name "ui", it
            // requests "en/ui".
            return ( Singleton<PackFileManager>.GetInstance( true ).GetDataFromFileId( group, localizedType +"/"+ name ) );
		}

        
        private static EnhancedEnumerator LoadFromMapper( string group )
        {
            var lm = Singleton<LocalizeManager>.GetInstance( true );

            // Each call gets its own queue, filled by the mapper step and drained by the loop that
            // follows.
            var inConfigQueue = new Queue<KeyValuePair<int,string>>();
            return (
                CoroutineManager.BeginSerializer()

                .Add( loadMapper( group ), ( data ) =>
                    {
                        // A missing or non-byte result logs an error and leaves the queue empty,
                        // so no text files are loaded.
                        byte[] bytes = data as byte[];
                        if( null == bytes )
                        {
                            DebugLog.PrintError( "App", "Not found '{0}'", MAPPER_NAME );
                            return ( null );
                        }
                        var mapper = LocalizedTextMapper.CreateFileMapDictionary( System.Text.Encoding.UTF8.GetString(bytes) );
                        foreach( var pair in mapper )
                        { inConfigQueue.Enqueue( pair ); }
                        return ( null );
                    })

                .Add( CoroutineManager.While( () =>
                    {
                        // Returning null when the queue is empty ends the loop; otherwise one pair
                        // is dequeued and loaded per iteration.
                        if( 0 >= inConfigQueue.Count )
                        { return ( null ); }

                        var pair = inConfigQueue.Dequeue();
                        return ( CoroutineManager.Coroutine( () =>
                            {
                                // LanguageCode is read when each file is requested, not when the
                                // sequence is built.
                                return ( loadData( group, lm.LanguageCode, pair.Value ) );
                            },
                            ( data ) =>
                            {
                                byte[] bytes = data as byte[];
                                // A missing file logs its name and is skipped, and the loop
                                // continues with the next pair.
                                if( null == bytes )
                                {
                                    DebugLog.PrintError( "App", "Not found {0}", pair.Value );
                                    return ( null );
                                }
                                lm.TextMapper.SetTextFromXml( pair.Key, System.Text.Encoding.UTF8.GetString(bytes) );
                                return ( null );
                            }));
                    }))

                .GetEnumerator()
            );
        }

        
        public static EnhancedEnumerator SetupDownload()
        {
            // Wrapped in a lambda so the mapper load sequence is built only when this coroutine
            // step runs.
            return ( CoroutineManager.Coroutine( () =>
                {
                    return ( LoadFromMapper( GROUP_LOCALIZE ) );
                } )
            );
        }
	}
}
