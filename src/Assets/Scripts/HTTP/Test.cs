/*
 * Builds ten sample records, serializes them with Newtonsoft, and reads the JSON back two ways: as
 * an untyped object and, after wrapping the array under a testModels key, through Unity's
 * JsonUtility into typed classes. Each result is printed to the console.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class Test : MonoBehaviour
{
    public List<testModel> testLists;
    public int no;
    // Start is called before the first frame update
    void Start()
    {
        testLists = new List<testModel>();

        for(int i=0; i < 10; i++){
            testModel _testModel = new testModel();

            _testModel.id = i.ToString();
            _testModel.name = "Name "+i.ToString();
            _testModel.age = "Age "+i.ToString();
            _testModel.hobby = "Hobby "+i.ToString();
            testLists.Add(_testModel);
        }

        string tListsStr = JsonConvert.SerializeObject(testLists);

        object tlistsobj = JsonConvert.DeserializeObject(tListsStr);
        // JsonUtility cannot parse a top-level array, so the list is wrapped in an object whose
        // key matches testModelList's field.
        string jsonTxt ="{\"testModels\":"+tListsStr+"}" ;
        testModelList _tm = JsonUtility.FromJson<testModelList>(jsonTxt);
        print(tListsStr);
        print(tlistsobj);
        print(_tm.testModels[0].age);

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}



[System.Serializable]
public class testModel
{
    public string id;
    public string name;
    public string age;
    public string hobby;
}

[System.Serializable]
public class testModelList
{
    public testModel[] testModels;
}
