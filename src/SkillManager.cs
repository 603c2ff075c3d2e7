/*
 * Tracks the last seven element types added by the game and detects skill patterns at the newest
 * end of that history. Each add trims the queue to seven entries, then every Skill compares its
 * pattern against the most recent entries. AddType spawns the effect prefab of every matching
 * skill. AddTypeEx drops adds that come within 100 ms of the previous one and only reports whether
 * any skill matched. Start must run before any add, since it creates the queue and registers the
 * instance.
 */
using UnityEngine;
using System.Collections;
using System;

public class SkillManager : MonoBehaviour
{
    private const int QUEUE_SIZE = 7;
    /// <summary>
    /// Minimum spacing, in milliseconds, between accepted AddTypeEx calls.
    /// </summary>
    private const int MAGIC_TIME_NUMBER = 100;
    
    public GameObject skillEffectFirePrefab;
    public GameObject skillEffectWaterPrefab;
    public GameObject skillEffectWoodPrefab;
    public GameObject skillEffectStonePrefab;
    public GameObject skillEffectMetalPrefab;
    public GameObject skillEffectBlackPrefab;
    public GameObject skillEffectWhitePrefab;
    
    private Queue _queue;
    private ArrayList _skills;
    
    private int[] _tempArray;
    private System.DateTime _lastAddTime;
    
    private class Skill
    {
        // 1 - fire, 2 - water, 3 - wood, 4 - stone, 5 - metal, 6 - black, 7 - white
        private int _skillID;
        private int _typeCount;
        // 最多七个
        private int[] _skillTypes;
        private int[] _tempArray;
        
        /// <summary>
        /// The pattern is listed newest first. count must not exceed QUEUE_SIZE, arr must hold at
        /// least count values, and unused slots stay 0.
        /// </summary>
        public Skill(int skillID, int count, params int[] arr)
        {
            _skillID = skillID;
            _typeCount = count;
            _skillTypes = new int[QUEUE_SIZE];
            _tempArray = new int[QUEUE_SIZE];
            for(int i=0; i<count; ++i)
            {
                _skillTypes[i] = arr[i];
            }
        }
        
        public bool IsFit(Queue queue)
        {
            if(queue.Count < _typeCount)
            {
                return false;
            }
            
            int skillMatchIndex = 0;
            int i = 0;
            foreach(int type in queue)
            {
                _tempArray[i++] = type;
            }
            
            // Walks from the newest entry backwards, so the queue 3, 1, 1 (oldest to newest) fits
            // the pattern 1, 1, while 1, 3 fails on its newest value.
            i = queue.Count - 1;
            for(; i>=0 ; --i)
            {
                if(_tempArray[i] != _skillTypes[skillMatchIndex])
                {
                    return false;
                }
                
                ++skillMatchIndex;
                if(skillMatchIndex == _typeCount)
                {
                    return true;
                }
            }
            return false;
        }
        
        public int GetSkillID()
        {
            return _skillID;
        }
    }


    private static SkillManager _instance = null;
    
    void Start()
    {
        _instance = this;
        _tempArray = new int[QUEUE_SIZE];
        InitSkill();
    }
    
    void Update()
    {
    }
    
    public static SkillManager GetInstance()
    {
        return _instance;
    }
    
    public void InitSkill()
    {
        if(null != _queue)
        {
            return;
        }
        _queue = new Queue();
        _skills = new ArrayList();
        _skills.Add(new Skill(1, 2, 1, 1));
        _skills.Add(new Skill(2, 2, 2, 2));
        _skills.Add(new Skill(3, 2, 3, 3));
        _skills.Add(new Skill(4, 2, 4, 4));
        _skills.Add(new Skill(5, 2, 5, 5));
        _skills.Add(new Skill(6, 2, 6, 6));
        _skills.Add(new Skill(7, 2, 7, 7));
    }
    
    public bool AddTypeEx(int type)
    {
        System.DateTime now = System.DateTime.Now;
        // _lastAddTime starts at DateTime's default minimum, so the first call always passes; a
        // rejected call does not move _lastAddTime.
        if(now.Subtract(_lastAddTime).TotalMilliseconds < MAGIC_TIME_NUMBER)
        {
            return false;
        }
        _lastAddTime  = now;
        
        if(_queue.Count >= QUEUE_SIZE)
        {
            _queue.Dequeue();
        }
        // The queue is not cleared after a match, so adding 1, 1, 1 fits the fire skill on both
        // the second and the third add.
        _queue.Enqueue(type);
        DisplayQueue();
        return CheckSkillsEx();
    }
    
    public void AddType(int type)
    {
        if(_queue.Count >= QUEUE_SIZE)
        {
            _queue.Dequeue();
        }
        _queue.Enqueue(type);
        DisplayQueue();
        CheckSkills();
    }
    
    public void DisplayQueue()
    {
    }
    
    public bool CheckSkillsEx()
    {
        foreach(Skill skill in _skills)
        {
            if(skill.IsFit(_queue))
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Unlike CheckSkillsEx, this keeps going after a match and invokes every skill that fits.
    /// </summary>
    public void CheckSkills()
    {
        foreach(Skill skill in _skills)
        {
            if(skill.IsFit(_queue))
            {
               InvokeSkill(skill.GetSkillID());
            }
        }
    }
    
    /// <summary>
    /// Counts how many of the newest entries share the newest type: the queue 2, 1, 1, 1 gives 3,
    /// and an empty queue still gives 1.
    /// </summary>
    public int GetRepeatCount()
    {
        int attackTime = 1;
        if(_queue.Count <= 0) 
        {
            return attackTime;
        }
        
        int lastType = 0;
        int index = 0;
        foreach(int type in _queue)
        {
            _tempArray[index++] = type;
        }
        lastType = _tempArray[_queue.Count - 1];
        
        index = _queue.Count - 2;
        for(; index >= 0; --index)
        {
            if(_tempArray[index] != lastType)
            {
                break;
            }
            ++attackTime;
        }
        return attackTime;
    }
    
    public void InvokeSkill(int skillID)
    {
        GameObject go = null;
        bool sputtering = false;
        GameObject[] prefabs = {skillEffectFirePrefab, skillEffectWaterPrefab, skillEffectWoodPrefab, skillEffectStonePrefab, skillEffectMetalPrefab, skillEffectBlackPrefab, skillEffectWhitePrefab};
        // skillID must be 1 to 7, indexing the prefab array in the order fire, water, wood, stone,
        // metal, black, white; the spawned object is not kept.
        go = Instantiate(prefabs[skillID - 1]) as GameObject;
    }
}
