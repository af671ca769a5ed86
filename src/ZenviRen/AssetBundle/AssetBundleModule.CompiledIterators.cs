/*
 * Runs the steps of an asset bundle download as IEnumerator state machines nested in
 * AssetBundleModule, each doing one piece of work per MoveNext call and yielding what its caller
 * should wait on. There is a free-space check that repeats a retry dialog until the device reports
 * enough room, and platform-specific download confirmation requests (iOS, Android or a generic
 * one). One machine picks the native or the default downloader, one fills the module's bundle
 * table from its bundle file table, and one helper binds priority functions to the module. Every
 * machine keeps its resume point in an int field that MoveNext sets to -1 on entry and sets to the
 * next step only if a bool flag set by Dispose is still false, so a disposed machine ends on its
 * next MoveNext.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Melvezo;

namespace ZenviRen.AssetBundle
{
    public partial class AssetBundleModule : Module
    {
        #region Nested Types

        private sealed partial class ba : System.Collections.IEnumerator, System.IDisposable, System.Collections.Generic.IEnumerator<object>
        {
            /// <summary>
            /// Yields exactly once, handing out the object returned by whichever download method is
            /// chosen for the platform, then ends on the following call.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool MoveNext()
            {
                // The state is cleared to -1 before any work, so an exception thrown part-way
                // through leaves the machine finished rather than able to repeat the same step.
                int state = this.bst;
                this.bst = -1;
                // Only the first call does work; the states 1, 2 and 3 set after the single yield
                // all fall through to false here.
                if (state != 0)
                {
                    return false;
                }
                // The platform string is compared against the literals "iOS" and "Android"; any
                // other value, such as an editor or desktop platform, takes the default downloader
                // below.
                this.bsp = AssetBundleModule.PlatformString();
                if (this.bsp == "iOS" || this.bsp == "Android")
                {
                    NativeConnectorModule nativeConnectorModule = GameSystem.FindModule<NativeConnectorModule>();
                    // On mobile the choice between the native and default downloader is made on
                    // each run from NativeConnectorModule.UsePlugInDownloader, read when this step
                    // executes.
                    if (nativeConnectorModule.UsePlugInDownloader)
                    {
                        this.bsr = this.bsq.DownloadFiles_Native(this.totalSize, this.files);
                        // If Dispose already ran, the state stays -1 so the next MoveNext returns
                        // false instead of resuming.
                        if (!this.bss)
                        {
                            this.bst = 1;
                        }
                        // Returning true makes bsr visible through Current, so the caller receives
                        // the native download's return value as the yielded item.
                        return true;
                    }
                    this.bsr = this.bsq.DownloadFiles_Default(this.totalSize, this.files);
                    if (!this.bss)
                    {
                        this.bst = 2;
                    }
                    return true;
                }
                // Same default download call as the mobile fallback, but it records state 3 so
                // each branch keeps its own resume point even though all three end the same way.
                this.bsr = this.bsq.DownloadFiles_Default(this.totalSize, this.files);
                if (!this.bss)
                {
                    this.bst = 3;
                }
                return true;
            }

            /// <summary>
            /// Both Current properties return bsr, which is only set by the single step in
            /// MoveNext; before the first MoveNext it holds whatever the field was given.
            /// </summary>
            object System.Collections.Generic.IEnumerator<object>.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.bsr;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.bsr;
                }
            }

            /// <summary>
            /// Marks the machine as disposed and resets the state, so a yield already in progress
            /// will not record a next step and any later MoveNext returns false.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Dispose()
            {
                this.bss = true;
                this.bst = -1;
            }

            /// <summary>
            /// The machine cannot be rewound; a fresh instance is needed to run the download step
            /// again.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Reset()
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Holds a priority function array and the owning module together so that bsv can be used
        /// where a single-argument function from BundleFile to int is expected.
        /// </summary>
        private sealed class bb
        {
            internal System.Func<AssetBundleModule.BundleFile, int>[] bundlePriorityFuncs;
            internal AssetBundleModule bsu;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bb()
            {
            }

            /// <summary>
            /// Forwards the bundle and the stored function array to the module's
            /// BundleFilePriorityOf and returns its int unchanged.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal int bsv(AssetBundleModule.BundleFile bundle)
            {
                return this.bsu.BundleFilePriorityOf(bundle, this.bundlePriorityFuncs);
            }
        }

        /// <summary>
        /// Blocks a download while the device reports too little free space, yielding the retry
        /// dialog and checking again after each time it closes.
        /// </summary>
        private sealed class bc : System.Collections.IEnumerator, System.IDisposable, System.Collections.Generic.IEnumerator<object>
        {
            internal long totalSize;
            internal GetDeviceUsableStorageByteSize bsw;
            internal AssetBundleModule bsx;
            internal object bsy;
            internal bool bsz;
            internal int bta;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public bc()
            {
            }

            /// <summary>
            /// The check loops: state 1 jumps back to the storage query, so the dialog is shown as
            /// many times as the reported free space stays short.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool MoveNext()
            {
                int state = this.bta;
                this.bta = -1;
                switch (state)
                {
                    case 0:
                        // With nothing to download no storage query object is created and nothing
                        // is yielded.
                        if (this.totalSize == 0L)
                        {
                            return false;
                        }
                        this.bsw = new GetDeviceUsableStorageByteSize();
                        break;
                    // Resuming after the retry dialog reuses the query object made in state 0 and
                    // runs the free-space comparison again.
                    case 1:
                        break;
                    default:
                        return false;
                }
                // The comparison requires free space of at least 1.2 times totalSize: for a
                // 500,000,000 byte download the device must report 600,000,000 bytes or more. If
                // Query returns false the check is skipped and the machine ends as though space
                // were sufficient.
                if (this.bsw.Query(null) && this.bsw.DeviceFreeSpaceSize < (ulong)(this.totalSize * 1.2))
                {
                    // The dialog object returned by ShowErrorDialogForRetry becomes Current, so
                    // the caller waits on it before calling MoveNext again.
                    this.bsy = this.bsx.ShowErrorDialogForRetry(AssetBundleModule.ErrorSituation.NotEnoughFreespace);
                    if (!this.bsz)
                    {
                        this.bta = 1;
                    }
                    return true;
                }
                // Reached once the reported free space meets the threshold, ending the check with
                // no further yield.
                return false;
            }

            object System.Collections.Generic.IEnumerator<object>.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.bsy;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.bsy;
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Dispose()
            {
                this.bsz = true;
                this.bta = -1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Reset()
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Shows one download confirmation request sized to totalSize, choosing the iOS, Android or
        /// generic request type by platform, and ends after the reply.
        /// </summary>
        private sealed class bd : System.Collections.IEnumerator, System.IDisposable, System.Collections.Generic.IEnumerator<object>
        {
            internal long totalSize;
            internal string btb;
            internal DownloadConfirmWindowController.DownloadRequest_iOS btc;
            internal DownloadConfirmWindowController.DownloadRequest_Android btd;
            internal DownloadConfirmWindowController.DownloadConfirmRequest bte;
            internal object btf;
            internal bool btg;
            internal int bth;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public bd()
            {
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool MoveNext()
            {
                int state = this.bth;
                this.bth = -1;
                if (state != 0)
                {
                    return false;
                }
                // A zero total skips the confirmation entirely, so no window request is created or
                // yielded.
                if (this.totalSize == 0L)
                {
                    return false;
                }
                this.btb = AssetBundleModule.PlatformString();
                // Each platform branch fills DownloadSize before passing the request to
                // WaitFor.Reply, so the window can display the size; the yielded object is that
                // reply wait.
                if (this.btb == "iOS")
                {
                    this.btc = new DownloadConfirmWindowController.DownloadRequest_iOS();
                    this.btc.DownloadSize = this.totalSize;
                    this.btf = WaitFor.Reply<DownloadConfirmWindowController.DownloadRequest_iOS>(this.btc, null);
                    if (!this.btg)
                    {
                        this.bth = 1;
                    }
                    return true;
                }
                if (this.btb == "Android")
                {
                    this.btd = new DownloadConfirmWindowController.DownloadRequest_Android();
                    this.btd.DownloadSize = this.totalSize;
                    this.btf = WaitFor.Reply<DownloadConfirmWindowController.DownloadRequest_Android>(this.btd, null);
                    if (!this.btg)
                    {
                        this.bth = 2;
                    }
                    return true;
                }
                // Any platform other than "iOS" or "Android" gets the generic confirmation
                // request.
                this.bte = new DownloadConfirmWindowController.DownloadConfirmRequest();
                this.bte.DownloadSize = this.totalSize;
                this.btf = WaitFor.Reply<DownloadConfirmWindowController.DownloadConfirmRequest>(this.bte, null);
                if (!this.btg)
                {
                    this.bth = 3;
                }
                return true;
            }

            object System.Collections.Generic.IEnumerator<object>.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.btf;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.btf;
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Dispose()
            {
                this.btg = true;
                this.bth = -1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Reset()
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Asks on iOS whether to play while downloading and yields the answer as a ChoreReturn of
        /// bool over two steps: first the reply wait, then the value read from the answered
        /// request.
        /// </summary>
        private sealed class be : System.Collections.IEnumerator, System.IDisposable, System.Collections.Generic.IEnumerator<Melvezo.ChoreReturn<bool>>
        {
            internal long totalSize;
            internal DownloadConfirmWindowController.PlayWithDownloadingRequest bti;
            internal Melvezo.ChoreReturn<bool> btj;
            internal bool btk;
            internal int btl;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public be()
            {
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool MoveNext()
            {
                int state = this.btl;
                this.btl = -1;
                switch (state)
                {
                    case 0:
                        if (this.totalSize == 0L)
                        {
                            return false;
                        }
                        // Only iOS shows this request; on other platforms, or with a zero total,
                        // the machine ends without yielding any result.
                        if (AssetBundleModule.PlatformString() != "iOS")
                        {
                            return false;
                        }
                        this.bti = new DownloadConfirmWindowController.PlayWithDownloadingRequest();
                        this.bti.DownloadSize = this.totalSize;
                        // The reply wait is cast to ChoreReturn of bool so it can be yielded
                        // through this machine's typed Current.
                        this.btj = (Melvezo.ChoreReturn<bool>)Melvezo.ChoreReturn.WaitFor.Reply<DownloadConfirmWindowController.PlayWithDownloadingRequest>(this.bti, null);
                        if (!this.btk)
                        {
                            this.btl = 1;
                        }
                        return true;
                    // Runs after the reply arrives, so bti.PlayWithDownloading now holds the
                    // user's choice; wrapping it with Return yields it as the result, and the next
                    // call ends.
                    case 1:
                        this.btj = Melvezo.ChoreReturn.Return<bool>(this.bti.PlayWithDownloading);
                        if (!this.btk)
                        {
                            this.btl = 2;
                        }
                        return true;
                    default:
                        return false;
                }
            }

            Melvezo.ChoreReturn<bool> System.Collections.Generic.IEnumerator<Melvezo.ChoreReturn<bool>>.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.btj;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.btj;
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Dispose()
            {
                this.btk = true;
                this.btl = -1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Reset()
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Combines the free-space retry loop with the platform confirmation and yields one int
        /// result: 1 if the iOS play-while-downloading request was accepted, -1 if it was declined,
        /// and 0 for every other outcome.
        /// </summary>
        private sealed class bf : System.Collections.IEnumerator, System.IDisposable, System.Collections.Generic.IEnumerator<Melvezo.ChoreReturn<int>>
        {
            internal GetDeviceUsableStorageByteSize btm;
            internal long totalSize;
            internal string btn;
            internal bool isTutorialEnd;
            internal DownloadConfirmWindowController.DownloadRequest_iOS bto;
            internal DownloadConfirmWindowController.PlayWithDownloadingRequest btp;
            internal DownloadConfirmWindowController.DownloadRequest_Android btq;
            internal DownloadConfirmWindowController.DownloadConfirmRequest btr;
            internal AssetBundleModule bts;
            internal Melvezo.ChoreReturn<int> btt;
            internal bool btu;
            internal int btv;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public bf()
            {
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool MoveNext()
            {
                // States 1 to 6 mark which request was pending when the machine paused, so
                // MoveNext can map the reply to the right result.
                int state = this.btv;
                this.btv = -1;
                switch (state)
                {
                    // The storage query object is created once and reused on each retry of the
                    // free-space check below.
                    case 0:
                        this.btm = new GetDeviceUsableStorageByteSize();
                        break;
                    // Resuming after the retry dialog goes back to the free-space comparison
                    // instead of ending.
                    case 1:
                        break;
                    // Resumes after the play-while-downloading request; for example an accepted
                    // request yields 1, a declined one -1.
                    case 3:
                        this.btt = Melvezo.ChoreReturn.Return<int>((!this.btp.PlayWithDownloading) ? -1 : 1);
                        if (!this.btu)
                        {
                            this.btv = 7;
                        }
                        return true;
                    // After the iOS download, Android or generic confirmation is answered the
                    // result is 0 whatever the reply, because the request's fields are not read
                    // here.
                    case 2:
                    case 4:
                    case 5:
                    case 6:
                        this.btt = Melvezo.ChoreReturn.Return<int>(0);
                        if (!this.btu)
                        {
                            this.btv = 7;
                        }
                        return true;
                    default:
                        return false;
                }
                // Same 1.2 times rule as the standalone check: a 2,000,000 byte total needs
                // 2,400,000 bytes reported free. A failed Query skips the dialog and moves on to
                // the size and platform steps.
                if (this.btm.Query(null) && this.btm.DeviceFreeSpaceSize < (ulong)(this.totalSize * 1.2))
                {
                    this.btt = (Melvezo.ChoreReturn<int>)Melvezo.ChoreReturn.WaitFor.Chore(Melvezo.Chore.Create(this.bts.ShowErrorDialogForRetry(AssetBundleModule.ErrorSituation.NotEnoughFreespace)));
                    if (!this.btu)
                    {
                        this.btv = 1;
                    }
                    return true;
                }
                // The size test comes after the storage check, so a zero or negative total still
                // runs the query; since free space can never be below a threshold of zero or less,
                // it then yields 0 with no confirmation.
                if (this.totalSize <= 0L)
                {
                    this.btt = Melvezo.ChoreReturn.Return<int>(0);
                    if (!this.btu)
                    {
                        this.btv = 7;
                    }
                    return true;
                }
                this.btn = AssetBundleModule.PlatformString();
                if (this.btn == "iOS")
                {
                    // On iOS the request depends on isTutorialEnd: before the tutorial ends the
                    // user is asked about playing while downloading, afterwards a plain iOS
                    // download request is shown.
                    if (!this.isTutorialEnd)
                    {
                        this.btp = new DownloadConfirmWindowController.PlayWithDownloadingRequest();
                        this.btp.DownloadSize = this.totalSize;
                        this.btt = (Melvezo.ChoreReturn<int>)Melvezo.ChoreReturn.WaitFor.Reply<DownloadConfirmWindowController.PlayWithDownloadingRequest>(this.btp, null);
                        if (!this.btu)
                        {
                            this.btv = 3;
                        }
                        return true;
                    }
                    // The plain iOS request resumes at state 2, which yields 0.
                    this.bto = new DownloadConfirmWindowController.DownloadRequest_iOS();
                    this.bto.DownloadSize = this.totalSize;
                    this.btt = (Melvezo.ChoreReturn<int>)Melvezo.ChoreReturn.WaitFor.Reply<DownloadConfirmWindowController.DownloadRequest_iOS>(this.bto, null);
                    if (!this.btu)
                    {
                        this.btv = 2;
                    }
                    return true;
                }
                // Android resumes at state 5 and any other platform at state 6; both yield 0 once
                // the reply arrives.
                if (this.btn == "Android")
                {
                    this.btq = new DownloadConfirmWindowController.DownloadRequest_Android();
                    this.btq.DownloadSize = this.totalSize;
                    this.btt = (Melvezo.ChoreReturn<int>)Melvezo.ChoreReturn.WaitFor.Reply<DownloadConfirmWindowController.DownloadRequest_Android>(this.btq, null);
                    if (!this.btu)
                    {
                        this.btv = 5;
                    }
                    return true;
                }
                // The generic confirmation is shown for platforms other than "iOS" and "Android".
                this.btr = new DownloadConfirmWindowController.DownloadConfirmRequest();
                this.btr.DownloadSize = this.totalSize;
                this.btt = (Melvezo.ChoreReturn<int>)Melvezo.ChoreReturn.WaitFor.Reply<DownloadConfirmWindowController.DownloadConfirmRequest>(this.btr, null);
                if (!this.btu)
                {
                    this.btv = 6;
                }
                return true;
            }

            Melvezo.ChoreReturn<int> System.Collections.Generic.IEnumerator<Melvezo.ChoreReturn<int>>.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.btt;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.btt;
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Dispose()
            {
                this.btu = true;
                this.btv = -1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Reset()
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Creates one Bundle entry in the module's bundles table for each entry of its bundleFiles
        /// table, all within a single MoveNext call that never yields.
        /// </summary>
        private sealed class bh : System.Collections.IEnumerator, System.IDisposable, System.Collections.Generic.IEnumerator<object>
        {
            internal AssetBundleModule btw;
            internal object btx;
            internal bool bty;
            internal int btz;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public bh()
            {
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool MoveNext()
            {
                int state = this.btz;
                this.btz = -1;
                // Only the first call does any work; the loop below finishes before MoveNext
                // returns, so Current is never set.
                if (state != 0)
                {
                    return false;
                }
                // Each entry's key becomes both the Bundle name and its key in bundles, so the two
                // tables hold the same keys once this runs.
                foreach (KeyValuePair<string, AssetBundleModule.BundleFile> current in this.btw.bundleFiles)
                {
                    string key = current.Key;
                    AssetBundleModule.BundleFile value = current.Value;
                    AssetBundleModule.Bundle bundle = new AssetBundleModule.Bundle();
                    bundle.Name = key;
                    bundle.File = value;
                    // FullPath is copied from the file's Content at this moment; later changes to
                    // Content.FullPath are not reflected in the Bundle.
                    bundle.FullPath = value.Content.FullPath;
                    bundle.AllDependencyList = new List<string>();
                    bundle.DirectDependencyList = new List<string>();
                    // Asset names compare ignoring case under the invariant culture, so "Icon.png"
                    // and "icon.PNG" are the same entry.
                    bundle.AssetNames = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                    this.btw.bundles.Add(key, bundle);
                }
                // Returning false after the loop means the caller sees an enumerator that ends
                // immediately with all bundles already added.
                return false;
            }

            object System.Collections.Generic.IEnumerator<object>.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.btx;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return this.btx;
                }
            }

            /// <summary>
            /// With no resume point to clear and no disposed flag in this machine, Dispose does
            /// nothing.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Dispose()
            {
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public void Reset()
            {
                throw new System.NotSupportedException();
            }
        }

        private sealed partial class bi : System.Collections.IEnumerator, System.IDisposable, System.Collections.Generic.IEnumerator<object>
        {
            /// <summary>
            /// The fields of bi keep its progress across resumptions: a Bundle, a string, Unity's
            /// AssetBundleCreateRequest and AssetBundleRequest handles, an AssetBundleManifest, two
            /// string arrays, an int and an owning AssetBundleModule.
            /// </summary>
            internal AssetBundleModule.Bundle bua;
            internal string bub;
            internal AssetBundleCreateRequest buc;
            internal AssetBundleRequest bud;
            internal AssetBundleManifest bue;
            internal string[] bug;
            internal string[] buh;
            internal int bui;
            internal AssetBundleModule buj;
            internal object buk;
            internal bool bul;
            internal int bum;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHiddenAttribute]
            public bi()
            {
            }
        }
        #endregion
    }
}
