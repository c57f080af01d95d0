/*
 * Runs coroutines and delayed callbacks on freshly created GameObjects, so callers need no
 * MonoBehaviour of their own. Each public static entry point creates a runner with GenerateRunner,
 * wraps either the given routine or a built wait routine in StartRunning, and returns the runner.
 * StartRunning waits for the wrapped routine, calls onComplete, then destroys the runner's
 * GameObject. Calling Kill on a returned runner ends it early, and then onComplete is not called.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Utils {
    public class CoroutineRunner : MonoBehaviour {
        //Functions passed into RunCoroutine.
        private static Action coroutineFunction;
        private static Action testCoroutineFunction;

        #region Plain Function Based Method(s) 

        //By default, RunCoroutine will run whatever the function returns.
        public static CoroutineRunner RunCoroutine(Func<IEnumerator> coroutineFunction) {
            CoroutineRunner runner = GenerateRunner();
            // coroutineFunction is invoked right here to create the enumerator. The empty lambda
            // fills the onComplete slot so that StartRunning can call it without a null check.
            runner.StartCoroutine(runner.StartRunning(coroutineFunction(), () => { return; }));

            return runner;
        }

        public static CoroutineRunner RunCoroutine(IEnumerator coroutine) {
            CoroutineRunner runner = GenerateRunner();
            runner.StartCoroutine(runner.StartRunning(coroutine, () => { return; }));

            return runner;
        }

        //onComplete is then called after the coroutine has run
        public static CoroutineRunner RunCoroutine(Func<IEnumerator> coroutineFunction, Action onComplete) {
            CoroutineRunner runner = GenerateRunner();
            runner.StartCoroutine(runner.StartRunning(coroutineFunction(), onComplete));

            return runner;
        }

        public static CoroutineRunner RunCoroutine(IEnumerator coroutine, Action onComplete) {
            CoroutineRunner runner = GenerateRunner();
            runner.StartCoroutine(runner.StartRunning(coroutine, onComplete));
            
            return runner;
        }

        #endregion

        #region Timer / Wait Based Method(s) 

        /// <summary>
        /// WaitForSeconds counts scaled time, so with seconds = 2 and a timeScale of 0.5 the
        /// callback fires after about 4 real seconds.
        /// </summary>
        public static CoroutineRunner RunAfterSeconds(float seconds, Action onComplete) {
            CoroutineRunner runner = GenerateRunner();
            runner.StartCoroutine(runner.StartRunning(Wait(seconds), onComplete));

            return runner;
        }

        public static CoroutineRunner RunAtEndOfFrame(Action onComplete) {
            CoroutineRunner runner = GenerateRunner();
            runner.StartCoroutine(runner.StartRunning(WaitUntilEndOfFrame(), onComplete));

            return runner;
        }

        public static CoroutineRunner RunNextFrame(Action onComplete) {
            CoroutineRunner runner = GenerateRunner();
            // Yielding null resumes the routine on the next frame, so onComplete runs one frame
            // later.
            runner.StartCoroutine(runner.StartRunning(WaitFornextFrame(), onComplete));

            return runner;
        }

        public static CoroutineRunner RunWhen(Func<bool> conditional, Action onComplete) {
            CoroutineRunner runner = GenerateRunner();
            // WaitUntil checks the conditional once per frame. If the conditional never returns
            // true, onComplete never runs and the runner stays alive.
            runner.StartCoroutine(runner.StartRunning(WaitTil(conditional), onComplete));

            return runner;
        }
        #endregion

        #region Other Method(s) 

        public static CoroutineRunner GenerateRunner() {
            CoroutineRunner runner = new GameObject("Runner").AddComponent<CoroutineRunner>();
            // The runner's GameObject survives scene loads, so a pending callback still fires
            // after the scene changes.
            GameObject.DontDestroyOnLoad(runner);
            return runner;
        }

        private static CoroutineRunner Tick(Action onTick) {
            CoroutineRunner runner = GenerateRunner();

            // TickRoutine is started directly, not through StartRunning, so this runner never
            // destroys itself. It calls onTick every frame until Kill is called.
            runner.StartCoroutine(TickRoutine(onTick));

            return runner;
        }

        #endregion

        #region Wait Method(s) 

        static IEnumerator Wait(float seconds) {
            yield return new WaitForSeconds(seconds);
        }

        static IEnumerator WaitUntilEndOfFrame() {
            yield return new WaitForEndOfFrame();
        }

        static IEnumerator WaitFornextFrame() {
            yield return null;
        }

        static IEnumerator WaitTil(Func<bool> conditional) {
            yield return new WaitUntil(conditional);
        }

        static IEnumerator TickRoutine(Action onTick) {
            while (true) {
                //Call the tick function.
                onTick();
                yield return null;
            }
        }

        public void Kill() {
            // Stopping the coroutines first ends StartRunning before it reaches onComplete.
            StopAllCoroutines();
            Destroy(gameObject);
        }

        #endregion

        #region Running Method(s) 

        /// <summary>
        /// Yielding an IEnumerator runs it as a nested coroutine and resumes here only when it
        /// finishes. If onComplete is null, the call throws, and the GameObject is not destroyed.
        /// </summary>
        IEnumerator StartRunning(IEnumerator coroutine, Action onComplete) {
            //Wait for coroutine to finish.
            yield return coroutine;
            //Call the complete function.
            onComplete();

            Destroy(gameObject);
        }
        #endregion

    }
}
