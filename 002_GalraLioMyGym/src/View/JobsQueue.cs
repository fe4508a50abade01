/*
 * Runs coroutines on the owner MonoBehaviour one at a time, in the order they were queued. The
 * head of the list is the running job. QueueJob starts a wrapper only when the new job is alone in
 * the list. Each wrapper, when its job ends, drops the head and starts the next one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GalraLio.MyGym.View {
	public class JobsQueue {
		private const int initialJobsCount = 12;
		
		private MonoBehaviour owner;
		
		protected struct JobInfo {
			public IEnumerator job;
            
			public JobInfo(IEnumerator job) {
				this.job = job;
			}
		}
		
		private List<JobInfo> jobsQueue;
        public int JobsCount => jobsQueue.Count;
                
		public JobsQueue(MonoBehaviour owner, int initialJobsCount = initialJobsCount) {
			this.owner = owner;
			jobsQueue = new List<JobInfo>(initialJobsCount);
		}

		public void QueueJob(IEnumerator jobCoroutine) {
			jobsQueue.Add(new JobInfo(jobCoroutine));
			if(jobsQueue.Count == 1) {
				owner.StartCoroutine(JobWrapper(jobsQueue[0]));
			}        
		}

		private IEnumerator JobWrapper(JobInfo jobInfo) {
			// Each yielded value is passed on, so the owner's coroutine runner still honours waits
			// such as WaitForSeconds inside the job.
			while(jobInfo.job.MoveNext()) {
				yield return jobInfo.job.Current;
			}
			
			if(jobsQueue.Count > 0) {
				jobsQueue.RemoveAt(0);
			}
			
            if(jobsQueue.Count > 0) {
				owner.StartCoroutine(JobWrapper(jobsQueue[0]));
			}
		}
		
	}
}
