/*
 * Queues segue requests and starts each one only when neither of its views is transitioning. Segue
 * records the request, warns both views of the coming transition and tries to start queued
 * requests at once, and Update retries every frame. Starting a request copies From, To and
 * ReverseEdge onto the Segue component, calls Begin, runs its Run coroutine on this manager and
 * removes the request from the queue.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace RentaFen
{
    public class SegueManager : MonoBehaviour, ISegueManager
    {
        private class SegueRequest
        {
            internal Segue    Segue       { get; set; }
            internal ViewModel From     { get; set; }
            internal ViewModel To       { get; set; }
            internal bool     ReverseEdge { get; set; }
        }

        private List<SegueRequest> pendingSegues = new List<SegueRequest>();
        private List<SegueRequest> startedSegues = new List<SegueRequest>();

        public void Segue(Segue segue, ViewModel from, ViewModel to, bool reverseEdge)
        {
            // Segueing a view to itself keeps only To, so the view animates in without being
            // animated out.
            if (from == to)
            {
                from = null;
            }

            var pendingSegue = new SegueRequest {
                Segue       = segue,
                From     = from,
                To       = to,
                ReverseEdge = reverseEdge
            };

            pendingSegues.Add(pendingSegue);

            if (from != null && from != to)
            {
                from.OnWillTransitionOut();
            }
            if (to != null)
            {
                to.OnWillTransitionIn();
                Bugsnag.LeaveBreadcrumb("Transition to view " + to.GetType().Name);
            }

            UpdateSegues();
        }

        void Update()
        {
            UpdateSegues();
        }

        private void UpdateSegues()
        {
            if (pendingSegues.Count > 0)
            {
                // Scratch list for this pass only, cleared before use.
                startedSegues.Clear();

                //  A new copy is created so that pendingSegues can still be modified while this loop is run
                foreach (SegueRequest pendingSegue in new List<SegueRequest>(pendingSegues))
                {
                    // A request waits while either view reports IsTransitioning, and a null side
                    // never blocks. Ready requests start in arrival order.
                    if ((pendingSegue.From == null || !pendingSegue.From.IsTransitioning) &&
                        (pendingSegue.To == null || !pendingSegue.To.IsTransitioning))
                    {
                        startedSegues.Add(pendingSegue);
                        pendingSegue.Segue.From = pendingSegue.From;
                        pendingSegue.Segue.To = pendingSegue.To;
                        pendingSegue.Segue.ReverseEdge = pendingSegue.ReverseEdge;
                        pendingSegue.Segue.Begin();

                        StartCoroutine(pendingSegue.Segue.Run());
                    }
                }

                foreach (SegueRequest startedSegue in startedSegues)
                {
                    // Removal happens after the scan so the queue is not changed while it is being
                    // read.
                    pendingSegues.Remove(startedSegue);
                }
            }
        }
    }
}
